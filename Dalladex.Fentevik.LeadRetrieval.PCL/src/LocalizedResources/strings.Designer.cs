using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources
{
    /// <summary>
    /// The app's texts from strings.resx, in the language that Culture names (English when the
    /// language has no texts of its own).
    /// </summary>
    public class strings
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources.strings", typeof(strings).GetTypeInfo().Assembly));

        /// <summary>
        /// Null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string AccessDeniedMessage => ResourceManager.GetString("AccessDeniedMessage", Culture);

        public static string AccessDeniedTitle => ResourceManager.GetString("AccessDeniedTitle", Culture);

        public static string AccountDisabledMessage => ResourceManager.GetString("AccountDisabledMessage", Culture);

        public static string ActivationEmailSent => ResourceManager.GetString("ActivationEmailSent", Culture);

        public static string ActivationEmailSentDescription => ResourceManager.GetString("ActivationEmailSentDescription", Culture);

        public static string ActivationRequired => ResourceManager.GetString("ActivationRequired", Culture);

        public static string ActivationRequiredDescription => ResourceManager.GetString("ActivationRequiredDescription", Culture);

        public static string Alert => ResourceManager.GetString("Alert", Culture);

        public static string AppNotAvailableForEventErrorMessage => ResourceManager.GetString("AppNotAvailableForEventErrorMessage", Culture);

        public static string AppNotAvailableForEventErrorTitle => ResourceManager.GetString("AppNotAvailableForEventErrorTitle", Culture);

        public static string Back => ResourceManager.GetString("Back", Culture);

        public static string BackToLogIn => ResourceManager.GetString("BackToLogIn", Culture);

        public static string BarcodeScanLineOne => ResourceManager.GetString("BarcodeScanLineOne", Culture);

        public static string BarcodeScanLineTwo => ResourceManager.GetString("BarcodeScanLineTwo", Culture);

        public static string Cancel => ResourceManager.GetString("Cancel", Culture);

        public static string CaptureButtonText => ResourceManager.GetString("CaptureButtonText", Culture);

        public static string Captured => ResourceManager.GetString("Captured", Culture);

        public static string ConfirmPassword => ResourceManager.GetString("ConfirmPassword", Culture);

        public static string ConnectionErrorMessage => ResourceManager.GetString("ConnectionErrorMessage", Culture);

        public static string ConnectionErrorTitle => ResourceManager.GetString("ConnectionErrorTitle", Culture);

        public static string CreateAccount => ResourceManager.GetString("CreateAccount", Culture);

        public static string CreateAccountDescription => ResourceManager.GetString("CreateAccountDescription", Culture);

        public static string Delete => ResourceManager.GetString("Delete", Culture);

        public static string DeleteLeadMessage => ResourceManager.GetString("DeleteLeadMessage", Culture);

        public static string DeleteLeadTitle => ResourceManager.GetString("DeleteLeadTitle", Culture);

        public static string Email => ResourceManager.GetString("Email", Culture);

        public static string EmailMissingMessage => ResourceManager.GetString("EmailMissingMessage", Culture);

        public static string EmailMissingTitle => ResourceManager.GetString("EmailMissingTitle", Culture);

        public static string EmailNotGivenAccess => ResourceManager.GetString("EmailNotGivenAccess", Culture);

        public static string EmailNotGivenAccessDescription => ResourceManager.GetString("EmailNotGivenAccessDescription", Culture);

        public static string EmailRequiredMessage => ResourceManager.GetString("EmailRequiredMessage", Culture);

        public static string EmailSent => ResourceManager.GetString("EmailSent", Culture);

        public static string EnterYourEmail => ResourceManager.GetString("EnterYourEmail", Culture);

        public static string EnterYourPassword => ResourceManager.GetString("EnterYourPassword", Culture);

        public static string EventList => ResourceManager.GetString("EventList", Culture);

        public static string Export => ResourceManager.GetString("Export", Culture);

        public static string ExportLeads => ResourceManager.GetString("ExportLeads", Culture);

        public static string ExportLeadsDescription => ResourceManager.GetString("ExportLeadsDescription", Culture);

        public static string FileType => ResourceManager.GetString("FileType", Culture);

        public static string FilterLeadsPlaceholderText => ResourceManager.GetString("FilterLeadsPlaceholderText", Culture);

        public static string ForgotPassword => ResourceManager.GetString("ForgotPassword", Culture);

        public static string ForgotPasswordDescription => ResourceManager.GetString("ForgotPasswordDescription", Culture);

        public static string GeneralErrorMessage => ResourceManager.GetString("GeneralErrorMessage", Culture);

        public static string GeneralErrorTitle => ResourceManager.GetString("GeneralErrorTitle", Culture);

        public static string InvalidCodeMessage => ResourceManager.GetString("InvalidCodeMessage", Culture);

        public static string InvalidCodeTitle => ResourceManager.GetString("InvalidCodeTitle", Culture);

        public static string InvalidEmailMessage => ResourceManager.GetString("InvalidEmailMessage", Culture);

        public static string InvalidParameterErrorMessage => ResourceManager.GetString("InvalidParameterErrorMessage", Culture);

        public static string InvalidParameterErrorTitle => ResourceManager.GetString("InvalidParameterErrorTitle", Culture);

        public static string InvalidPasswordMessage => ResourceManager.GetString("InvalidPasswordMessage", Culture);

        public static string Language => ResourceManager.GetString("Language", Culture);

        public static string LeadCaptured => ResourceManager.GetString("LeadCaptured", Culture);

        public static string LeadDeleted => ResourceManager.GetString("LeadDeleted", Culture);

        public static string LeadDetails => ResourceManager.GetString("LeadDetails", Culture);

        public static string LeadList => ResourceManager.GetString("LeadList", Culture);

        public static string LeadsCountsText => ResourceManager.GetString("LeadsCountsText", Culture);

        public static string LogIn => ResourceManager.GetString("LogIn", Culture);

        public static string LogOut => ResourceManager.GetString("LogOut", Culture);

        public static string Next => ResourceManager.GetString("Next", Culture);

        public static string NoLeadToExportMessage => ResourceManager.GetString("NoLeadToExportMessage", Culture);

        public static string NoLeadsToExportTitle => ResourceManager.GetString("NoLeadsToExportTitle", Culture);

        public static string NoteTooLongMessage => ResourceManager.GetString("NoteTooLongMessage", Culture);

        public static string NoteTooLongTitle => ResourceManager.GetString("NoteTooLongTitle", Culture);

        public static string Notes => ResourceManager.GetString("Notes", Culture);

        public static string Ok => ResourceManager.GetString("Ok", Culture);

        public static string Password => ResourceManager.GetString("Password", Culture);

        public static string PasswordRequired => ResourceManager.GetString("PasswordRequired", Culture);

        public static string PasswordResetEmailSent => ResourceManager.GetString("PasswordResetEmailSent", Culture);

        public static string PasswordResetEmailSentDescription => ResourceManager.GetString("PasswordResetEmailSentDescription", Culture);

        public static string PasswordsDoNotMatchMessage => ResourceManager.GetString("PasswordsDoNotMatchMessage", Culture);

        public static string PastEvents => ResourceManager.GetString("PastEvents", Culture);

        public static string RateLead => ResourceManager.GetString("RateLead", Culture);

        public static string Rating => ResourceManager.GetString("Rating", Culture);

        public static string RecordSaved => ResourceManager.GetString("RecordSaved", Culture);

        public static string RegistrationNotFoundMessage => ResourceManager.GetString("RegistrationNotFoundMessage", Culture);

        public static string RegistrationNotFoundTitle => ResourceManager.GetString("RegistrationNotFoundTitle", Culture);

        public static string ResendActivationEmail => ResourceManager.GetString("ResendActivationEmail", Culture);

        public static string ReturnToSearchPage => ResourceManager.GetString("ReturnToSearchPage", Culture);

        public static string Save => ResourceManager.GetString("Save", Culture);

        public static string Scan => ResourceManager.GetString("Scan", Culture);

        public static string ScanBarcodeInstructions1 => ResourceManager.GetString("ScanBarcodeInstructions1", Culture);

        public static string ScanBarcodeInstructions2 => ResourceManager.GetString("ScanBarcodeInstructions2", Culture);

        public static string ScanBarcodeInstructions2a => ResourceManager.GetString("ScanBarcodeInstructions2a", Culture);

        public static string SearchBarPlaceholderText => ResourceManager.GetString("SearchBarPlaceholderText", Culture);

        public static string SelectLanguage => ResourceManager.GetString("SelectLanguage", Culture);

        public static string SendEmail => ResourceManager.GetString("SendEmail", Culture);

        public static string SendResetPasswordEmail => ResourceManager.GetString("SendResetPasswordEmail", Culture);

        public static string Settings => ResourceManager.GetString("Settings", Culture);

        public static string TryDifferentEmail => ResourceManager.GetString("TryDifferentEmail", Culture);

        public static string UpcomingEvents => ResourceManager.GetString("UpcomingEvents", Culture);
    }
}
