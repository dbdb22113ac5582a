/*
 * Holds the app-wide user list, the current user and a show flag as bindable properties, reached
 * through a lazily created static Instance. The getter creates the instance under a lock with a
 * double null check. The setter can replace the instance or clear it.
 */
using AiVideoSystem.Model;
using Core.IO;
using Core.WPF.Binding;
using System;
using System.Collections.ObjectModel;

namespace AiVideoSystem.ViewModel
{

    /// <summary>
    /// 用户
    /// </summary>
    class UserViewModel : BindableBase
    {
        /// <summary>
        /// volatile makes sure other threads see the fully built instance through the unlocked
        /// first check.
        /// </summary>
        private static volatile UserViewModel instance = null;
        private static readonly object obj = new object();
        private ObservableCollection<Users> _users = new ObservableCollection<Users>();
        private Users _currentuser = null;
        private bool _isshow = false;
        /// <summary>
        /// The constructor is public, so instances built outside Instance are separate objects that
        /// do not share the singleton's data.
        /// </summary>
        public UserViewModel()
        {

        }

        public static UserViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (obj)
                    {
                        try
                        {
                            if (instance == null)
                            {
                                instance = new UserViewModel();
                            }
                        }
                        catch (Exception ex)
                        {
                            LocalLog.LogError("创建UserViewModel单例", "捕获到Exception", ex.Message);
                        }
                    }
                }
                // If construction throws, the error is only logged and null is returned. The next
                // read tries again.
                return instance;
            }
            set
            {
                // Setting null makes the next read build a new, empty instance.
                instance = value;
            }
        }

        public ObservableCollection<Users> Users
        {
            get { return _users; }
            set
            {
                SetProperty(ref _users, value);
            }
        }

        public Users CurrentUser
        {
            get { return _currentuser; }
            set
            {
                SetProperty(ref _currentuser, value);
            }
        }

        public bool IsShow
        {
            get { return _isshow; }
            set
            {
                SetProperty(ref _isshow, value);
            }
        }
    }


}
