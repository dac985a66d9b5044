/*
 * Holds content file items keyed by string; SettingsClass stores it as JSON.
 */
using System.Collections.Generic;

namespace AutoGRAPHMobile.Classes
{
    public class ParamContentFile
    {
        public Dictionary<string, ContentFileItem> hashMapContentFileItem = new Dictionary<string, ContentFileItem>();

    }
}
