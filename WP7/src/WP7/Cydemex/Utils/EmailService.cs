using Microsoft.Phone.Tasks;

namespace WP7.Cydemex.Utils
{
    /// <summary>
    /// Opens the phone's e-mail editor with a subject and body the user can still change.
    /// </summary>
    public class EmailService
    {
        public void ShowTask(string subject, string body)
        {
            EmailComposeTask task = new EmailComposeTask();
            task.Subject = subject;
            task.Body = body;
            task.Show();
        }
    }
}
