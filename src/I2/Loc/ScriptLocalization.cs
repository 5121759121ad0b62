/*
 * Exposes each translation key as a static string property, so callers such as the share action in
 * MyApp read localized text by member name instead of spelling out the key.
 */
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        //SHARE:
        //Title
        public static string _share__Title  { get {return LocalizationManager.GetTranslation ("(share) Title", true, 0, true, false, null, null);}}
        //Description
        public static string _share__Description  { get {return LocalizationManager.GetTranslation ("(share) Description", true, 0, true, false, null, null);}}
        
        //PRIVACY:
        //FetchingSettings
        public static string _privacy__FetchingSettings  { get {return LocalizationManager.GetTranslation ("(privacy) FetchingSettings", true, 0, true, false, null, null);}}
        //Enabled
        public static string _privacy__Enabled  { get {return LocalizationManager.GetTranslation ("(privacy) Enabled", true, 0, true, false, null, null);}}
        //Disabled
        public static string _privacy__Disabled  { get {return LocalizationManager.GetTranslation ("(privacy) Disabled", true, 0, true, false, null, null);}}
        //Restart
        public static string _privacy__Restart  { get {return LocalizationManager.GetTranslation ("(privacy) Restart", true, 0, true, false, null, null);}}
        //ChangeSystem
        public static string _privacy__ChangeSystem  { get {return LocalizationManager.GetTranslation ("(privacy) ChangeSystem", true, 0, true, false, null, null);}}
    }
}
