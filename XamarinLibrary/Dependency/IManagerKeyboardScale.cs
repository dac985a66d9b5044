namespace XamarinLibrary.Dependency
{
    public interface IManagerKeyboardScale
    {
        /// <summary>The page shrinks to stay above the on-screen keyboard.</summary>
        void KeyboardScaleOn();

        /// <summary>Back to the default: the keyboard covers the page.</summary>
        void KeyboardScaleOff();
    }
}
