/*
 * Immutable answers from the uninstall feedback form; SendUninstallFeedbackAsync posts each field,
 * and a null field is sent as an empty value.
 */
namespace Installer.DataModels
{
    public class UninstallFeedbackDataModel
    {
        public string Reason { get; }
        public string Comments { get; }
        public string Email { get; }

        public UninstallFeedbackDataModel(string reason, string comments, string email)
        {
            Reason = reason;
            Comments = comments;
            Email = email;
        }
    }
}
