// Stand-in for the brand's content server: users. Register (ep/galnora/register-user), phone
// numbers (SanitisePhoneNumber), log in (AuthenticateUser -> Node.Internal.User with a fresh
// AuthToken), the c3-userauth check (SHA1-hex-upper(UserID + AuthToken) + "|" + UserID, as
// Utilities.Security.GenerateAuthHeader builds it), the login form and the account editor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class Accounts
    {
        /// <summary>Country name -> dialling code and length of the national number without its leading 0.</summary>
        static readonly Dictionary<string, Tuple<string, int>> Countries = new Dictionary<string, Tuple<string, int>>(StringComparer.OrdinalIgnoreCase)
        {
            ["United Kingdom"] = Tuple.Create("44", 10),
            ["Ireland"] = Tuple.Create("353", 9),
            ["France"] = Tuple.Create("33", 9),
            ["United States"] = Tuple.Create("1", 10),
        };

        const int TokensKept = 5;
        static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(30);
        static readonly Regex PinPattern = new Regex(@"^\w{4,12}$");
        static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// The number in international form without "+": "07700 900123" -> "447700900123" for the
        /// United Kingdom; "+44 7700...", "0044 7700..." and "447700..." give the same.
        /// </summary>
        public static string Sanitise(string number, string country, out string error)
        {
            error = null;
            Tuple<string, int> plan;
            if (!Countries.TryGetValue(string.IsNullOrEmpty(country) ? "United Kingdom" : country, out plan))
            {
                error = "Phone numbers from " + country + " are not supported";
                return null;
            }
            var text = (number ?? string.Empty).Trim();
            bool international = text.StartsWith("+");
            var digits = new string(text.Where(char.IsDigit).ToArray());
            if (text.Any(c => char.IsLetter(c)) || digits.Length == 0)
            {
                error = "Please enter a valid phone number";
                return null;
            }
            if (!international && digits.StartsWith("00")) { digits = digits.Substring(2); international = true; }
            string code = plan.Item1;
            if (international || (digits.StartsWith(code) && digits.Length == code.Length + plan.Item2))
            {
                var known = Countries.Values.FirstOrDefault(c => digits.StartsWith(c.Item1) && digits.Length == c.Item1.Length + c.Item2);
                if (known == null)
                {
                    error = "Please enter a valid phone number";
                    return null;
                }
                return digits;
            }
            var national = digits.StartsWith("0") ? digits.Substring(1) : digits;
            if (national.Length != plan.Item2)
            {
                error = "Please enter a valid phone number";
                return null;
            }
            return code + national;
        }

        public static string Sha1Upper(string text)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString("X2")));
        }

        public static string HashPin(string userID, string pin)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(userID + ":" + pin)).Select(b => b.ToString("x2")));
        }

        static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        }

        /// <summary>Checks c3-userauth: the hash of the user's ID and one of their live tokens.</summary>
        public static void ResolveUser(ServerRequest request)
        {
            var header = request.Header("c3-userauth");
            if (string.IsNullOrEmpty(header)) return;
            var bar = header.LastIndexOf('|');
            var user = bar > 0 ? request.Server.Store.LoadUser(header.Substring(bar + 1)) : null;
            if (user != null)
            {
                var hash = header.Substring(0, bar);
                var now = DateTime.UtcNow;
                var token = user.Tokens.FirstOrDefault(t => (Nodes.ParseDate(t.Expires) ?? DateTime.MinValue) > now && Sha1Upper(user.ID + t.Token) == hash);
                if (token != null && token.Revoked == null)
                {
                    request.User = user;
                    request.AuthToken = token.Token;
                    return;
                }
                request.AuthRevoked = token?.Revoked;
            }
            request.AuthRejected = true;
        }

        #region Endpoints

        /// <summary>Galnora/Authentication/SanitisePhoneNumber?Country=...&amp;Number=... -> Name = the number.</summary>
        public static Reply SanitisePhoneNumber(ServerRequest request)
        {
            string error;
            var number = Sanitise(request["Number"], request["Country"], out error);
            return error != null ? Reply.Error(error) : Reply.Nodes(Nodes.Simple(number));
        }

        /// <summary>ep/galnora/register-user?phonenumber&amp;pin&amp;name&amp;email -> "User created OK".</summary>
        public static Reply RegisterUser(ServerRequest request)
        {
            string error;
            var phone = Sanitise(request["phonenumber"], request.Brand.Country, out error);
            if (error != null) return Reply.Error(error);
            var pin = request["pin"];
            if (!PinPattern.IsMatch(pin)) return Reply.Error("Your PIN must be 4 to 12 letters or digits");
            var name = request["name"].Trim();
            if (name.Length == 0) return Reply.Error("Please enter your name");
            var email = request["email"].Trim();
            if (email.Length > 0 && !EmailPattern.IsMatch(email)) return Reply.Error("Please enter a valid email address");

            var user = new UserRecord
            {
                ID = "u-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant(),
                Brand = request.Brand.Key,
                PhoneNumber = phone,
                Name = name,
                Email = email,
                Created = Nodes.Date(DateTime.UtcNow),
            };
            user.PinHash = HashPin(user.ID, pin);
            var store = request.Server.Store;
            if (!store.AddUser(user)) return Reply.Error("An account already exists for this phone number");
            store.Append("registrations", new JObject { ["UserID"] = user.ID, ["Device"] = request.DeviceID, ["Package"] = request.Package });
            return Reply.Nodes(Nodes.Simple("User created OK"));
        }

        /// <summary>Galnora/Authentication/AuthenticateUser (Username, Password, AuthType) -> User or Error.</summary>
        public static Reply AuthenticateUser(ServerRequest request)
        {
            var authType = request["AuthType"];
            if (authType.Length > 0 && !authType.Equals("PhoneNumber", StringComparison.OrdinalIgnoreCase) && !authType.Equals("Email", StringComparison.OrdinalIgnoreCase))
                return Reply.Error("Logging in with " + authType + " is not supported");
            string error;
            var user = LogIn(request, request["Username"], request["Password"], out error);
            return user == null ? Reply.Error(error) : Reply.Nodes(user);
        }

        /// <summary>Galnora/ClientSupport/GetAuthenticationForm?AppBrand=...: the login form (page "auth-form").</summary>
        public static Reply GetAuthenticationForm(ServerRequest request)
        {
            return Reply.Nodes(request.Brand.Subtree("auth-form", request));
        }

        /// <summary>Galnora/Accounts/GetAccountEditor: the user's details in a form (page "account-editor").</summary>
        public static Reply GetAccountEditor(ServerRequest request)
        {
            if (request.User == null) return Reply.Nodes(Nodes.AuthenticationRequired());
            return Reply.Nodes(request.Brand.Subtree("account-editor", request));
        }

        #endregion

        /// <summary>
        /// Checks a phone number (or email) and PIN, and gives the user a fresh auth token: the
        /// Node.Internal.User the app stores (ID, Name, Email, AuthToken, ContentRoot...).
        /// </summary>
        public static JObject LogIn(ServerRequest request, string username, string pin, out string error)
        {
            error = null;
            var store = request.Server.Store;
            UserRecord user = null;
            username = (username ?? string.Empty).Trim();
            if (username.Contains("@"))
            {
                user = store.FindUser(request.Brand.Key, u => string.Equals(u.Email, username, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                var phone = Sanitise(username, request.Brand.Country, out error);
                if (phone == null) return null;
                user = store.FindUserByPhone(request.Brand.Key, phone);
            }
            if (user == null)
            {
                error = "There is no account for " + username;
                return null;
            }
            if (user.PinHash != HashPin(user.ID, pin ?? string.Empty))
            {
                error = "The PIN is not correct";
                store.Append("logins", new JObject { ["UserID"] = user.ID, ["Device"] = request.DeviceID, ["Result"] = "wrong PIN" });
                return null;
            }

            return StartSession(request, user, "ok");
        }

        /// <summary>The user is logged in (how: the login's result as logged): a fresh auth token, in the User node.</summary>
        public static JObject StartSession(ServerRequest request, UserRecord user, string how)
        {
            var store = request.Server.Store;
            var now = DateTime.UtcNow;
            var token = new AuthTokenRecord { Token = NewToken(), Issued = Nodes.Date(now), Expires = Nodes.Date(now + TokenLifetime) };
            user = store.UpdateUser(user.ID, u =>
            {
                u.Tokens.RemoveAll(t => (Nodes.ParseDate(t.Expires) ?? DateTime.MinValue) <= now);
                u.Tokens.Add(token);
                if (u.Tokens.Count > TokensKept) u.Tokens.RemoveRange(0, u.Tokens.Count - TokensKept);
            });
            store.Append("logins", new JObject { ["UserID"] = user.ID, ["Device"] = request.DeviceID, ["Result"] = how });
            return UserNode(user, token, request.Brand);
        }

        public static JObject UserNode(UserRecord user, AuthTokenRecord token, Brand brand)
        {
            var node = Nodes.Make(user.ID, "Node.Internal.User", user.Name);
            node["Email"] = user.Email ?? string.Empty;
            node["AuthToken"] = token.Token;
            node["AuthTokenExpiry"] = token.Expires;
            node["ContentRoot"] = brand.RootID;
            node["Created"] = user.Created;
            node["Approved"] = "1";
            node["Blocked"] = "0";
            node["GroupMemberships"] = "customers";
            node["ParentID"] = string.Empty;
            return node;
        }

        /// <summary>Account editor's Save: name, email and (when given) a new PIN.</summary>
        public static Reply SaveAccount(ServerRequest request, JObject workflow)
        {
            var name = request.Control(Nodes.Text(workflow, "Name")).Trim();
            var email = request.Control(Nodes.Text(workflow, "Email")).Trim();
            var pin = request.Control(Nodes.Text(workflow, "Pin")).Trim();
            if (name.Length == 0) return Reply.Error("Please enter your name");
            if (email.Length > 0 && !EmailPattern.IsMatch(email)) return Reply.Error("Please enter a valid email address");
            if (pin.Length > 0 && !PinPattern.IsMatch(pin)) return Reply.Error("Your PIN must be 4 to 12 letters or digits");

            var changes = new List<string>();
            request.User = request.Server.Store.UpdateUser(request.User.ID, user =>
            {
                if (user.Name != name) changes.Add("name");
                if (user.Email != email) changes.Add("email");
                user.Name = name;
                user.Email = email;
                if (pin.Length > 0)
                {
                    changes.Add("PIN");
                    user.PinHash = HashPin(user.ID, pin);
                    // The other phones logged in to the account are logged out.
                    foreach (var other in user.Tokens.Where(t => t.Token != request.AuthToken && t.Revoked == null))
                        other.Revoked = "pin-changed";
                }
            });
            var message = changes.Count == 0 ? "Nothing has changed" : "Your " + string.Join(" and ", changes) + (changes.Count == 1 ? " has" : " have") + " been saved";
            var root = Nodes.Make("account-saved", "Node", "My account", message);
            // A new PIN is told in an alert (it ends the other phones' sessions); the rest in a toast.
            Nodes.Tags(root)[changes.Contains("PIN") ? "ClientAction.ShowMessage.Alert" : "ClientAction.ShowMessage.Toast"] = message;
            Nodes.Tags(root)["ClientAction.Forms.ClearCache"] = "1";
            return Reply.Nodes(Nodes.Page(root, new[]
            {
                Nodes.KeyValue("account-saved-name", "Name", name),
                Nodes.KeyValue("account-saved-email", "Email", email),
            }));
        }

        /// <summary>Log out: the token the request came with stops working.</summary>
        public static Reply LogOut(ServerRequest request)
        {
            var store = request.Server.Store;
            store.UpdateUser(request.User.ID, user => user.Tokens.RemoveAll(t => t.Token == request.AuthToken));
            store.Append("logins", new JObject { ["UserID"] = request.User.ID, ["Device"] = request.DeviceID, ["Result"] = "logged out" });
            var root = Nodes.Make("logged-out", "Node", "You have been logged out");
            Nodes.Tags(root)["ClientAction.Session.Logout"] = "1";
            Nodes.Tags(root)["ClientAction.Forms.ClearCache"] = "1";
            Nodes.Tags(root)["ClientAction.Navigate.LogOutUser"] = "1";
            return Reply.Nodes(Nodes.Page(root, new[] { Nodes.Link("logged-out-home", "Back to the start", "part://Brand.Node?id=" + request.Brand.RootID) }));
        }
    }
}
