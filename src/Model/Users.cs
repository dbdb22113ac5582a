/*
 * Holds one user account as bindable properties: id, status, code, name, keys and tokens, contact
 * details, role, department, time and a receive flag. Every setter passes through SetProperty.
 * Every string field starts empty, so no property reads null until a caller assigns null.
 */
using Core.WPF.Binding;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// This class has no access modifier, so it is internal to this assembly.
    /// </summary>
    class Users : BindableBase
    {
        private int _id = 0;

        public int Id
        {
            get { return _id; }
            set
            {
                SetProperty(ref _id, value);
            }
        }
        /// <summary>
        /// Status is text here, unlike the int Status on Scale.
        /// </summary>
        private string _status = string.Empty;

        public string Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }
        private string _code = string.Empty;

        public string Code
        {
            get { return _code; }
            set
            {
                SetProperty(ref _code, value);
            }
        }

        private string _name = string.Empty;

        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value);
            }
        }


        private string _authkey = string.Empty;

        public string AuthKey
        {
            get { return _authkey; }
            set
            {
                SetProperty(ref _authkey, value);
            }
        }
        private string _password = string.Empty;

        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty(ref _password, value);
            }
        }
        private string _passwordresettoken = string.Empty;

        public string PasswordResetToken
        {
            get { return _passwordresettoken; }
            set
            {
                SetProperty(ref _passwordresettoken, value);
            }
        }



        /// <summary>
        /// Telephone and the fields after it start as "", which equals string.Empty, so they behave
        /// like the fields above.
        /// </summary>
        private string _telephone="";

        public string Telephone
        {
            get { return _telephone; }
            set
            {
                SetProperty(ref _telephone, value);
            }
        }


        private string _email="";

        public string Email
        {
            get { return _email; }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        /// <summary>
        /// Role and Department are plain strings, and no check against a list of values happens on
        /// set.
        /// </summary>
        private string _role="";

        public string Role
        {
            get { return _role; }
            set
            {
                SetProperty(ref _role, value);
            }
        }
        private string _department="";

        public string Department
        {
            get { return _department; }
            set
            {
                SetProperty(ref _department, value);
            }
        }

        /// <summary>
        /// Time is a string with no enforced format.
        /// </summary>
        private string _time="";

        public string Time
        {
            get { return _time; }
            set
            {
                SetProperty(ref _time, value);
            }
        }


        /// <summary>
        /// IsReceive is a string, not a bool, so its values are whatever the writer uses. Nothing
        /// limits them here.
        /// </summary>
        private string _isreceive="";

        public string IsReceive
        {
            get { return _isreceive; }
            set
            {
                SetProperty(ref _isreceive, value);
            }
        }
    }
}
