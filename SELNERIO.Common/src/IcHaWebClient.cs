/*
 * Logs into a web service with a username and password, then uses the session cookies from that
 * login to fetch a plugin list and remove its duplicates. The constructor stores the credentials
 * and calls Login. Login first calls GetCsrfToken, which fetches the login page, keeps its first
 * set-cookie pair and reads the hidden csrf form field. Login then posts the token and credentials
 * and stores two session IDs from the response cookies, and getCookie puts those IDs into the
 * Cookie header that checkPluginUpdates sends. Login's post and checkPluginUpdates swallow
 * exceptions, so a failed post leaves the session fields null and checkPluginUpdates returns null
 * on failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

using Newtonsoft.Json;


namespace SELNERIO.Common
{
    public class IcHaWebClient
    {
        private string _csrfResponse;
        private string _csrfCookie;
        private string _jSessionId;
        private string _h2_jSessionId;
        private string _userName;
        private string _password;

        
        /// <summary>
        /// Logs in at once, so creating an instance makes network requests; changing userName or
        /// password later does not log in again.
        /// </summary>
        public IcHaWebClient(string userName, string password)
        {
            this.userName = userName;
            this.password = password;

            Login();
        }

        public string userName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        public string password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        private string getCookie()
        {
            // The ID read from the third login cookie segment goes into the I1T_H2 cookie and the
            // other into oidc_state; the csrf cookies carry fixed text, not the values
            // GetCsrfToken read.
            return string.Format("csrf={0}; I1T_H2_JSESSIONID_LoginApplication={1}; oidc_csrf_CLIENT_ID={2}; oidc_state_CLIENT_ID={3}", "CSRF_VALUE", _h2_jSessionId, "OIDC_CSRF_VALUE", _jSessionId);
            
        }
        private void GetCsrfToken()
        {
            using (WebClient web = new WebClient())
            {
                
                var loginPage = web.DownloadString("https://api.incontrol.example/interaction/login");
                var setCookieHeader = web.ResponseHeaders["set-cookie"];

                // Only the header's first name=value pair is kept, so "csrf=abc; Path=/" gives
                // _csrfCookie "csrf=abc".
                string[] allCookies = setCookieHeader.Split(';');
                string firstCookie = allCookies[0];                
                string[] firstCookieValues = firstCookie.Split('=');
                string csrfCookie = firstCookieValues[0];
                string csrfResponse = firstCookieValues[1];
                _csrfCookie = allCookies[0];

                // The token is the text between the hidden csrf input's value=" prefix and the
                // next "/> inside the first form, so value="xyz"/> yields "xyz".
                int startIndex = loginPage.IndexOf("<form");
                int endIndex = loginPage.IndexOf("</form>", startIndex);
                string form = loginPage.Substring(startIndex, endIndex - startIndex);

                string inputName = "<input type=\"hidden\" name=\"csrf\" value=\"";
                int csrfFormStart = form.IndexOf(inputName);
                int csrfFormEnd = form.IndexOf("\"/>", csrfFormStart + inputName.Length);

                _csrfResponse = form.Substring(csrfFormStart + inputName.Length, csrfFormEnd - csrfFormStart - inputName.Length);
            }
        }

        private void Login()
        {
            GetCsrfToken();

            try
            {
                // Both credentials are URL-escaped, and a null credential becomes empty.
                var data = Encoding.UTF8.GetBytes(string.Format("csrf={2}&username={0}&password={1}", Uri.EscapeDataString(this.userName ?? string.Empty), Uri.EscapeDataString(this.password ?? string.Empty), _csrfResponse));

                var request = (HttpWebRequest)WebRequest.Create("https://api.incontrol.example/interaction/login");
                request.ContentType = "application/x-www-form-urlencoded";
                // Redirects are off so that the set-cookie header of the login response itself is
                // read.
                request.AllowAutoRedirect = false;
                request.Method = "POST";
                request.ContentLength = data.Length;
                request.Headers[HttpRequestHeader.Cookie] = _csrfCookie;
                var stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();

                var response = request.GetResponse();

                string rawCookie = response.Headers["set-cookie"];

                string[] allCookies = rawCookie.Split(';');

                // The header is split only on ';', so segment 2 holds a comma and the next cookie:
                // for "a=1; Path=/; HttpOnly, b=2" this gives "2" here and "1" from segment 0
                // below.
                _h2_jSessionId = allCookies[2].Split(',')[1].Split('=')[1];
                _jSessionId = allCookies[0].Split('=')[1];

                response.Close();
            }
            catch
            {

            }
        }

        public InControlaHaPlugins checkPluginUpdates()
        {
            using (WebClient web = new WebClient())
            {
                try
                {
                    web.Headers[HttpRequestHeader.Cookie] = getCookie();
                    // Posts an empty body with the session cookies and reads the reply as JSON.
                    var jsonResponse = web.UploadString("https://api.incontrol.example/interaction/do/getHandsFree", "POST", string.Empty);

                    InControlaHaPlugins response = JsonConvert.DeserializeObject<InControlaHaPlugins>(jsonResponse);
                    // Distinct removes duplicate entries using the element type's default
                    // equality.
                    response.plugins = response.plugins.Distinct().ToList();

                    return response;
                }
                catch (Exception)
                {
                }
            }
            // Reached only when the request, the parsing or the deduplication throws.
            return null;
        }
    }
}
