/*
 * Holds an operator user name and password, fixed at construction, plus a settable Changed flag
 * that starts false. ToString renders "user: password", and equality and hashing use that text, so
 * Changed never affects them; for example, Login("op", "pw") renders as op: pw.
 */
using System;

namespace ZendaZa {
    public struct Login {

        #region Public Properties

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public bool Changed { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// this() clears the struct first so that the property setters may run.
        /// </summary>
        public Login(string userName, string password) : this() {
            UserName = userName;
            Password = password;
            Changed = false;
        }

        #endregion Public Constructors

        #region BlankLogin
        public static Login BlankLogin {
            get { return new Login(string.Empty, string.Empty); }
        }
        #endregion BlankLogin

        #region Public Methods

        public override string ToString() {
            return string.Format("{0}: {1}", UserName, Password);
        }

        public override bool Equals(object obj) {
            return obj != null && this.ToString().Equals(obj.ToString());
        }

        public override int GetHashCode() {
            return this.ToString().GetHashCode();
        }

        #endregion Public Methods
    }
}
