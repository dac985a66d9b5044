/*
 * One platform query: IsUIThread takes no arguments and answers with a bool.
 */
namespace XamarinLibrary.Dependency
{
    public interface ICheckMainThread
    {
        bool IsUIThread();
    }
}
