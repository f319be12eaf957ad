/*
 * Shows the login form modally, handing it the user-loading and password-checking delegates and
 * the field names. It reuses the application icon when one is set and disposes the form
 * afterwards. The outcome is not returned by this method.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Utils.Service
{
    public static class Login
    {
        public delegate List<Object> LoadUsersMethod();
        public delegate bool LoginUserMethod(int userId, String password);
        public static void Authentificate(LoadUsersMethod loadUsers, LoginUserMethod loginUser, String userIdField = "Id", String userNameField = "Name")
        {
            LoginForm f = new LoginForm(loadUsers, loginUser, userIdField, userNameField);
            if (KDC.App.Icon != null)
                f.Icon = KDC.App.Icon;
            f.ShowDialog();
            f.Dispose();
        }
    }
}
