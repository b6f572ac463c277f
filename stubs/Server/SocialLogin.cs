// Stand-in for the brand's content server: logging in with a Google account. The app's sign-in screen
// (GoogleSignInActivity) trades the auth code Google's sign-in page gave it for an access token at the
// brand's OAuth endpoint, then sends the token (in its form values, under the picker's ID) to the
// picker's TargetUri, which logs the account with that email in.
using System;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class SocialLogin
    {
        const string CodePrefix = "code-for-";
        static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        /// <summary>
        /// Clients/Sample/GoogleOAuth2Test?authcode&amp;clientid&amp;clientsecret&amp;format=raw: the client must be a
        /// Google sign-in picker of the brand (its Google.ClientId and Google.ClientSecret tags); the code names
        /// the account that signed in. Answers {access_token, expires_in} (raw JSON), or {error}.
        /// </summary>
        public static Reply GoogleToken(ServerRequest request)
        {
            var clientID = request["clientid"];
            var picker = request.Brand.All.FirstOrDefault(n => Nodes.Text(n, "Type") == "Node.FormControls.SocialLoginPicker"
                && Nodes.Text(n, "Provider") == "Google" && Nodes.Tag(n, "Google.ClientId") == clientID && clientID.Length > 0);
            if (picker == null || Nodes.Tag(picker, "Google.ClientSecret") != request["clientsecret"])
                return Json(new JObject { ["error"] = "invalid_client" }, 401);
            var code = request["authcode"];
            if (!code.StartsWith(CodePrefix) || !code.Substring(CodePrefix.Length).Contains("@"))
                return Json(new JObject { ["error"] = "invalid_grant" }, 400);

            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            request.Server.Store.SaveObject("google-tokens", token, new JObject
            {
                ["Email"] = code.Substring(CodePrefix.Length),
                ["ClientID"] = clientID,
                ["Expires"] = Nodes.Date(DateTime.UtcNow + TokenLifetime),
            });
            return Json(new JObject { ["access_token"] = token, ["expires_in"] = (int)TokenLifetime.TotalSeconds, ["token_type"] = "Bearer" });
        }

        /// <summary>
        /// Galnora/Authentication/GoogleSignIn?picker=ID: the picker's value is {token, expiration}; a live token
        /// of an account the brand has logs that user in (Node.Internal.User), else an error.
        /// </summary>
        public static Reply GoogleSignIn(ServerRequest request)
        {
            JObject credentials;
            try
            {
                credentials = JObject.Parse(request.Control(request["picker"]));
            }
            catch (JsonException)
            {
                return Reply.Nodes(Nodes.Error("Google sign-in sent no credentials", "Authentication"));
            }
            var token = Nodes.Text(credentials, "token");
            var issued = token.Length == 0 ? null : request.Server.Store.LoadObject("google-tokens", token);
            if (issued == null || (Nodes.ParseDate(Nodes.Text(issued, "Expires")) ?? DateTime.MinValue) <= DateTime.UtcNow)
                return Reply.Nodes(Nodes.Error("Your Google sign-in has expired. Please try again.", "Authentication"));
            var email = Nodes.Text(issued, "Email");
            var user = request.Server.Store.FindUser(request.Brand.Key, u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            if (user == null) return Reply.Nodes(Nodes.Error("There is no account for " + email + ". Please sign up first.", "Authentication"));
            return Reply.Nodes(Accounts.StartSession(request, user, "ok (Google)"));
        }

        static Reply Json(JObject body, int status = 200)
        {
            var reply = Reply.Raw(body.ToString(Formatting.None), status);
            reply.ContentType = "application/json; charset=utf-8";
            return reply;
        }
    }
}
