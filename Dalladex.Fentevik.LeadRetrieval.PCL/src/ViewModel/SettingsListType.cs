namespace Dalladex.Fentevik.LeadRetrieval.PCL.ViewModel
{
    /// <summary>
    /// What a row of the settings list changes.
    /// </summary>
    public enum SettingsListType
    {
        Language
    }
}
