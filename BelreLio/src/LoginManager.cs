/*
 * Runs a station's user login, online or offline, and tracks how long the station may keep working
 * without a fresh online login. ShowLogin starts one background thread that blanks the web login
 * and shows a login dialog again and again until some path sets a login. It then runs an update
 * and shows the station ID, and a cancelled dialog closes the application. An online success
 * stores a credential hash, the time, and the region and shop pair in the cache, which a later
 * offline login checks and restores. UpdateLogin compares the time since the last success and the
 * last attempt against the offline and relogin limits. From that it marks the title offline, shows
 * the time left, or locks the station and reopens the login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ZendaZa;

namespace BelreLio
{
    public class LoginManager
    {
        /// <summary>
        /// loggingIn is true while LoginAttempt has its dialog open, so a second or nested attempt
        /// returns false at once. updateComplete turns true once DoUpdate has finished.
        /// </summary>
        private bool loggingIn,
            updateComplete;

        /// <summary>
        /// Set by UpdateLogin once the offline limit has passed. It makes ValidLogin false until a
        /// last login inside the limit, or an online success in DoUpdate, clears it.
        /// </summary>
        private bool offlineLockout = false;

        /// <summary>
        /// 1 while a thread started by ShowLogin runs and 0 otherwise. It is switched with
        /// Interlocked so that concurrent callers start only one thread.
        /// </summary>
        private int loginThread;

        private string TAG
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// Status callbacks take a text and a number; the calls in this class pass 0 or 100.
        /// </summary>
        private ZendaZa.ProcessUpdate loginStatus = ZendaZa.Dummy.ProcessUpdate,
            updateStatus = ZendaZa.Dummy.ProcessUpdate;

        /// <summary>
        /// Both controls start as placeholders that the constructor disposes and replaces with the
        /// caller's controls.
        /// </summary>
        private Control title = new Control();
        private Control stationIdStatus = new Control();
        /// <summary>
        /// Raised after each update and when the lockout or the missing station ID state changes,
        /// so listeners can read ValidLogin again.
        /// </summary>
        private Action updateEvent = ZendaZa.Dummy.Action;
        /// <summary>
        /// Default time the station may run after the last successful online login; OfflineLimit
        /// can lengthen it with a stored code.
        /// </summary>
        private System.TimeSpan offlineLimit = System.TimeSpan.FromDays(8);
        /// <summary>
        /// Once more than a day has passed since the last online attempt, UpdateLogin switches the
        /// station to offline.
        /// </summary>
        private System.TimeSpan reloginLimit = System.TimeSpan.FromDays(1);
        private System.DateTime lastLoginAttempt = System.DateTime.MinValue;
        private System.DateTime lastLogin = System.DateTime.MinValue;
        /// <summary>
        /// Both flags start true, so ValidLogin is false until a login succeeds.
        /// </summary>
        private bool offline = true;
        private bool offlineFailed = true;
    
        public LoginManager(ZendaZa.ProcessUpdate loginStatus, ZendaZa.ProcessUpdate updateStatus, Control title, Control stationIdStatus, Action updateEvent)
        {
            this.loginStatus = loginStatus;
            this.updateStatus = updateStatus;

            this.title.Dispose();
            this.title = title;

            this.stationIdStatus.Dispose();
            this.stationIdStatus = stationIdStatus;

            this.updateEvent = updateEvent;

            ZendaZa.ICache cache = Moto.AppOptions.Cache;

            lastLogin = cache.Read<System.DateTime>("StationLastLoginSuccess", lastLogin);
            // With no attempt stored, the attempt time falls back to the last login time just
            // read.
            lastLoginAttempt = cache.Read<System.DateTime>("StationLastLoginAttempt", lastLogin);
        }

        public void ShowLogin()
        {
            // One login thread at a time: loggingIn is set only once a thread asks for the login,
            // too late for two calls made together (a locked station's start).
            if (Interlocked.CompareExchange(ref loginThread, 1, 0) != 0)
            {
                Moto.Log.Debug(TAG, "Ignoring multiple logins");
                return;
            }

            // The flag is reset in finally, so a later ShowLogin can start a new thread even if
            // LoginThread throws.
            Moto.Thread.Run(() =>
            {
                try
                {
                    LoginThread();
                }
                finally
                {
                    loginThread = 0;
                }
            });
        }

        /// <summary>
        /// Asks for credentials again and tries them online, then offline. The web login in use
        /// before the check is put back on every outcome, though an online try still records its
        /// attempt time in the cache.
        /// </summary>
        public bool SecurityCheck()
        {
            // Save actual login
            ZendaZa.Login actualLogin = Moto.Web.Login;

            try
            {
                Login login = Moto.User.ShowLogin();
                if (TryLogin(login, false))
                {
                    // Online Login is Valid
                    return true;
                }
                else
                {
                    // Otherwise check whether the Offline Login is Valid
                    return TryLogin(login, true);
                }
            }
            finally
            {
                // Restore real login (important for a failed or aborted security check login)
                Moto.Web.Login = actualLogin;
            }
        }

        public bool ValidLogin
        {
            get
            {
                // && binds tighter than ||, so this is valid when online, or when offline with a
                // successful offline login and no lockout. For example, offline true,
                // offlineFailed false and offlineLockout true gives false.
                return !offline || !offlineFailed && !offlineLockout;
            }
        }

        public bool Offline
        {
            get
            {
                return offline;
            }
        }

        public bool UpdateComplete
        {
            get { return updateComplete; }
        }

        /// <summary>
        /// Uses the larger of the default limit and the time left on a stored code plus the age of
        /// the last login, so that, counted from lastLogin, the station lasts until the code
        /// expires. Example: a code expiring in 10 days with the last login 2 days ago gives 12
        /// days, which beats 8, leaving 10 days of use.
        /// </summary>
        protected System.TimeSpan OfflineLimit
        {
            get
            {
                System.TimeSpan duration = offlineLimit;

                string code = ZendaZa.Moto.AppOptions.Cache.Read<string>("StationLoginCode", string.Empty);

                if (code != string.Empty)
                {
                    System.DateTime expiration = ZendaZa.Moto.Security.SecretDateCodeCheck(code);

                    System.TimeSpan timeTillExpiration = expiration.Subtract(System.DateTime.Now);

                    System.TimeSpan lastLoginAge = System.DateTime.Now.Subtract(this.lastLogin);

                    timeTillExpiration = timeTillExpiration.Add(lastLoginAge);

                    if (timeTillExpiration.TotalSeconds > duration.TotalSeconds)
                    {
                        duration = timeTillExpiration;
                    }
                }

                return duration;
            }
        }

        /// <summary>
        /// Runs on the thread started by ShowLogin. It loops over LoginAttempt, then updates and
        /// shows the station ID.
        /// </summary>
        private void LoginThread()
        {
            if (loggingIn)
            {
                // Unable to log in more than once
                Moto.Log.Debug(TAG, "Ignoring multiple logins");
                return;
            }

            // Cause login screen
            Moto.Web.Login = ZendaZa.Login.BlankLogin;

            // Becomes true only after an online success; an offline login leaves it false, so
            // DoUpdate skips storing credentials.
            bool loggedIn = false;

            // A failed attempt leaves the login blank and the dialog shows again. Only a
            // successful TryLogin sets a real login and ends the loop.
            while (Moto.Web.Login.Equals(ZendaZa.Login.BlankLogin))
            {
                try
                {
                    // wait for user to login
                    loggedIn = LoginAttempt();
                }
                catch (System.OperationCanceledException ex)
                {
                    // User cancelled login; this causes the application to close

                    Moto.Log.Debug(TAG, "Login critically failed: " + ex.Message);
                    Moto.Log.Verbose(TAG, ex.ToString());

                    string message = Moto.Locale.Xlate("BelreLio cannot be used without a valid login and will now close. Please contact support if you do not have valid login credentials.");
                    string title = Moto.Locale.Xlate("BelreLio Closing");
                    ZendaZa.Moto.User.Ok(message, title);

                    // Exit the application
                    ZendaZa.Moto.App.Exit();

                    return;
                }
            }

            // Update errors are reported through loginStatus, and the thread still goes on to show
            // the station ID.
            try
            {
                // Then, update with presumably valid login
                DoUpdate(loggedIn);
            }
            catch (System.Exception ex)
            {
                Moto.Log.Error(TAG, "Error during Update thread: " + ex.Message);
                loginStatus("Update Error: " + ex.Message, 0);
                Moto.Log.Verbose(TAG, ex.ToString());
            }

            ZendaZa.StationDescriptor stationDescriptor = ZendaZa.Moto.Rsd.GetStationDescriptor();

            string stationId = stationDescriptor.StationId;

            // A missing or blank station ID forces the offline failed state, so ValidLogin turns
            // false until an online login succeeds.
            if (stationId == null || stationId.Trim() == string.Empty)
            {
                stationId = "Unknown";

                string message = Moto.Locale.Xlate("No Station ID is associated with this station. Please login Online to reset the Staion ID.");
                string title = Moto.Locale.Xlate("No Station ID");
                Moto.User.Ok(message, title);

                offline = true;
                offlineFailed = true;
                updateEvent();
            }

            // Shown as "Station ID: region-shop-id", with "Unknown" in place of a missing ID.
            ZendaZa.Moto.Graphics.TextInvoke(stationIdStatus, string.Format("Station ID: {0}-{1}-{2}", stationDescriptor.RegionId, stationDescriptor.ShopId, stationId));
        }

        /// <summary>
        /// Shows the login dialog once. The bool in the result is true for the online button.
        /// Returns true only for a valid online login, and sets offline and offlineFailed for
        /// ValidLogin. Throws OperationCanceledException when the dialog comes back blank.
        /// </summary>
        private bool LoginAttempt()
        {
            if (loggingIn)
            {
                // Unable to log in more than once
                return false;
            }

            loggingIn = true;

            string header = Moto.Locale.Xlate("User Login");
            string prompt = Moto.Locale.Xlate("Please enter User Name and Password");
            string user = Moto.Locale.Xlate("User Name:");
            string pass = Moto.Locale.Xlate("Password:");
            string onlineButton = Moto.Locale.Xlate("Online Login");
            string offlineButton = Moto.Locale.Xlate("Offline Login");
            string cancelButton = Moto.Locale.Xlate("Cancel");

            KeyValuePair<ZendaZa.Login, bool> login = ZendaZa.Moto.User.ShowLoginChoice(header, prompt, user, pass, onlineButton, offlineButton, cancelButton);

            if (login.Key.Equals(ZendaZa.Login.BlankLogin))
            {
                // User canceled login
                throw new System.OperationCanceledException("User canceled Login");
            }
            else if (login.Key.UserName.ToLowerInvariant() == "code")
            {
                string code = login.Key.Password;

                if (Moto.Security.SecretDateCodeCheck(code).Subtract(System.DateTime.Now).TotalMinutes < 0)
                {
                    // Not valid
                    string message = Moto.Locale.Xlate("Invalid or expired code");
                    string title = Moto.Locale.Xlate("Invalid Code");
                    Moto.User.Ok(message, title);
                }
                else
                {
                    Moto.AppOptions.Cache.Store("StationLoginCode", code);

                    Moto.AppOptions.Save();

                    // Is valid
                    string message = Moto.Locale.Xlate("Code accepted");
                    string title = Moto.Locale.Xlate("Code Accepted");
                    Moto.User.Ok(message, title);
                }

                loggingIn = false;
                return LoginAttempt();
            }

            // Outcomes: online valid gives result true and offline false. Online invalid gives
            // offline true and offlineFailed false. Offline valid gives offline true and
            // offlineFailed false. Offline invalid gives offline true and offlineFailed true.
            bool testOffline = !login.Value;
            bool valid = TryLogin(login.Key, testOffline);

            bool result = valid && !testOffline;

            // If offline until previous success or time is up...
            offline = testOffline || !valid;
            offlineFailed = testOffline && !valid;
            loggingIn = false;
            return result;
        }

        /// <summary>
        /// Compares the lowercased, trimmed user name joined to the trimmed password against the
        /// hash that DoUpdate stores after an online success.
        /// </summary>
        private bool SameLogin(ZendaZa.Login login)
        {
            // Hash the user name and password login
            string cachedLoginHash = Moto.AppOptions.Cache.Read<string>("StationLastLoginInfo", string.Empty);

            return Moto.Security.HashCheck((login.UserName.ToLowerInvariant().Trim() + login.Password.Trim()), cachedLoginHash);
        }

        /// <summary>
        /// Online: records the attempt time, flags login.Changed when the credentials differ from
        /// the stored hash, calls Rsd.Login, and asks for confirmation on a change. Offline: needs
        /// the same credentials as the last online success. The finally block sends the final
        /// status to both callbacks on every return.
        /// </summary>
        private bool TryLogin(ZendaZa.Login login, bool offlineLogin)
        {
            string status = string.Empty;

            try
            {
                if (ZendaZa.Login.BlankLogin.Equals(login))
                {
                    status = "Login Cancelled";
                    // A blank login reports with 100 here, and the finally block reports it again
                    // with 0.
                    loginStatus(status, 100);

                    return false;
                }
                else
                {
                    status = "Login Failed";
                }

                ZendaZa.ICache cache = Moto.AppOptions.Cache;

                if (!offlineLogin)
                {
                    try
                    {
                        // Online login
                        lastLoginAttempt = System.DateTime.Now;
                        cache.Store("StationLastLoginAttempt", lastLoginAttempt);

                        login.Changed = !SameLogin(login);

                        Moto.Rsd.Login(login);

                        // Checked again after Rsd.Login. A Cancel answer returns false without
                        // setting Moto.Web.Login.
                        if (!SameLogin(login))
                        {
                            string title = Moto.Locale.Xlate("User Login Confirmation");
                            string message = Moto.Locale.Xlate("Your login has changed. Your previously downloaded data (firmwares, etc.) may be DELETED. Do you want to proceed with this login?");

                            if (ZendaZa.DialogResult.Cancel == Moto.User.YesNo(message, title))
                            {
                                return false;
                            }
                        }

                        Moto.Web.Login = login;
                        status = "Logged in as " + login.UserName;
                        Moto.Log.Info(TAG, status);

                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        status = "Login Failed: " + ex.Message;
                        Moto.Log.Error(TAG, "Login failure: " + ex.Message);
                        Moto.Log.Verbose(TAG, ex.ToString());

                        return false;
                    }
                    finally
                    {
                        // Saves in finally, so the attempt time stored above persists even when
                        // Rsd.Login throws.
                        Moto.AppOptions.Save();
                    }
                }
                else
                {
                    // Offline login may allow access to the station if we have a valid
                    // credential and it is the same user name as the most recent online session
                    // Run it through RSD so it can do its due diligence

                    // Hash the user name and password login
                    if (SameLogin(login))
                    {
                        // Rsd.Login errors are only logged, unless the message contains
                        // "UNAUTHORIZED". That way an offline login still succeeds when the
                        // service cannot be reached.
                        try
                        {
                            login.Changed = false;

                            Moto.Rsd.Login(login);
                        }
                        catch (System.Exception ex)
                        {
                            Moto.Log.Info(TAG, "Exception during offline login thread: " + ex.Message);

                            if (ex.Message.Contains("UNAUTHORIZED"))
                            {
                                Moto.Web.Login = ZendaZa.Login.BlankLogin;
                                status = "Offline " + ex.Message;
                                return false;
                            }
                        }

                        ZendaZa.Moto.Web.Login = login;

                        // Puts back the region and shop that DoUpdate stored as "region|shop",
                        // keeping the current station ID and name. The default "|" splits into two
                        // empty parts and so passes the length check.
                        string stationMasc = cache.Read<string>("StationMascInfo", "|");

                        string[] parts = stationMasc.Split(new char[] { '|' });

                        if (parts.Length == 2)
                        {
                            ZendaZa.StationDescriptor stationDescriptor = ZendaZa.Moto.Rsd.GetStationDescriptor();
                            string shopId = parts[1];
                            string regionId = parts[0];

                            ZendaZa.StationDescriptor previousStationDescriptor = new ZendaZa.StationDescriptor(regionId, shopId, stationDescriptor.StationId, stationDescriptor.StationName);

                            ZendaZa.Moto.Rsd.SetDefaultStationDescriptor(previousStationDescriptor);
                        }
                        else
                        {
                            Moto.Log.Warning(TAG, "Wrong StationMascInfo format: " + stationMasc);
                        }

                        status = "Logged in offline as " + login.UserName;
                        Moto.Log.Info(TAG, status);
                        ZendaZa.Moto.HealthCheck.ReportStatus(new ZendaZa.HealthStatus("Update", ZendaZa.StatusLevel.OK, "Offline", "Running in Offline mode"));

                        return true;
                    }
                    else
                    {
                        ZendaZa.Moto.Web.Login = ZendaZa.Login.BlankLogin;

                        status = "Offline Login Failed: Username or password does not match last used";
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Moto.Log.Error(TAG, "Error during Login thread: " + ex.Message);
                Moto.Log.Verbose(TAG, ex.ToString());
                status = "Login Error: " + ex.Message;
            }
            finally
            {
                updateStatus(status, 0);
                loginStatus(status, 0);
            }

            // Reached only after the outer catch has handled an exception.
            return false;
        }

        /// <summary>
        /// After an online success it runs Rsd.Update with true and stores the time, credential
        /// hash, and region and shop for later offline logins, then clears offline and lockout.
        /// Otherwise it runs Update with false. Both paths then raise updateEvent, set
        /// updateComplete and call UpdateLogin.
        /// </summary>
        private void DoUpdate(bool loggedIn)
        {
            if (loggedIn)
            {
                // update interfaces automatically
                ZendaZa.Moto.Rsd.Update(updateStatus, true);

                // remember this offline login
                ZendaZa.ICache cache = Moto.AppOptions.Cache;
                this.lastLogin = System.DateTime.Now;

                cache.Store("StationLastLoginSuccess", this.lastLogin);
                cache.Store("StationLastLoginInfo", Moto.Security.Hash(Moto.Web.Login.UserName.ToLowerInvariant().Trim() + Moto.Web.Login.Password.Trim()));

                ZendaZa.StationDescriptor stationDescriptor = ZendaZa.Moto.Rsd.GetStationDescriptor();
                cache.Store("StationMascInfo", stationDescriptor.RegionId + "|" + stationDescriptor.ShopId);

                offline = false;
                offlineLockout = false;
                ZendaZa.Moto.HealthCheck.ReportStatus(new ZendaZa.HealthStatus("Update", ZendaZa.StatusLevel.OK, "Updated", "Update complete"));
            }
            else
            {
                // Doing an update without logging in allows the default login info to get re-initialized
                // This is helpful when the web service is down or there is a system outage
                ZendaZa.Moto.Rsd.Update(updateStatus, false);
                updateStatus("Update Status: Skipped", 100);
            }

            updateEvent();

            updateComplete = true;

            UpdateLogin();
        }

        public void UpdateLogin()
        {
            // The lockout is cleared once the last login falls inside the limit again; while it
            // holds, the method returns early and changes nothing.
            if ((System.DateTime.Now.Subtract(this.lastLogin).TotalMilliseconds < this.OfflineLimit.TotalMilliseconds))
            {
                offlineLockout = false;
            }

            if (offlineLockout)
            {
                return;
            }

            // offline is never set back to false here; only an online success in DoUpdate clears
            // it.
            if ((System.DateTime.Now.Subtract(this.lastLoginAttempt).TotalMilliseconds > this.reloginLimit.TotalMilliseconds))
            {
                offline = true;
            }

            string offlineString = Moto.Locale.Xlate("OFFLINE");
            string tag = " - " + offlineString;

            if (offline)
            {
                string offlineMode = Moto.Locale.Xlate("Offline: ");

                // The " - OFFLINE" tag is appended only if the title lacks it, so repeated calls
                // do not stack it.
                if (!this.title.Text.Contains(tag))
                {
                    Moto.Graphics.TextInvoke(this.title, this.title.Text + tag);
                }

                // No offline status is shown in the first five minutes after the last login.
                if (System.DateTime.Now.Subtract(this.lastLogin).TotalMilliseconds > System.TimeSpan.FromMinutes(5).TotalMilliseconds)
                {
                    if (System.DateTime.Now.Subtract(this.lastLogin).TotalMilliseconds > this.OfflineLimit.TotalMilliseconds)
                    {
                        // Prevent use of station
                        offlineLockout = true;
                        updateEvent();

                        string message = Moto.Locale.Xlate("You have reached the limit for running offline and the station has been locked. Please log in again now to restore functionality.");
                        string title = Moto.Locale.Xlate("Station Locked");
                        Moto.User.Ok(message, title);

                        // ShowLogin is ignored if a login thread is already running.
                        ShowLogin();
                    }
                    else
                    {
                        // Allow for delay in operations to still be offline
                        string remaining = " remaining in offline mode";
                        // Example: with an 8 day limit and the last login 3 days ago, this shows
                        // "Offline: " plus 5 days and the remaining text.
                        offlineMode += Moto.Convert.TimeSpanToDisplay(this.OfflineLimit.Subtract(System.DateTime.Now.Subtract(this.lastLogin))) + remaining;
                    }

                    loginStatus(offlineMode, 100);
                }
            }
            else if (this.title.Text.Contains(tag))
            {
                Moto.Graphics.TextInvoke(this.title, this.title.Text.Replace(tag, string.Empty));
            }
        }
    }
}
