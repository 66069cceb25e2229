using SKYPE4COMLib;

namespace NorriLia.App.DTO
{
    /// <summary>
    /// A Skype user as the program keeps it, apart from the COM object.
    /// </summary>
    public class UserContact
    {
        private string handle;

        public UserContact(User user)
        {
            handle = user.Handle;
        }

        /// <summary>
        /// Skype login of the user
        /// </summary>
        public string Handle
        {
            get { return handle; }
        }
    }
}
