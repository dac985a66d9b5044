/*
 * Builds the app's server requests and sends them. Each builder method fills a small request class
 * from the AGRequestParam data (domain, token and balancer organisation id), serializes it to JSON
 * and passes it to createRequest. createRequest splits the domain into a base address and a
 * request path and returns an HttpClientAndContent. HttpClientAndContent posts the body with a new
 * HttpClient for each attempt, adds the locale, organisation and market-type headers, and follows
 * redirects itself. The final response is wrapped in HttpResponseParam, which also works out the
 * domain that actually answered. lastPosition and track send nothing; they only format URL
 * strings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using AutoGRAPHMobile.ViewModels;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.Classes;
using System.Security.Authentication;
using System.Net;
using System.IO;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Server {
    public class RequestBuilder {
        /// <summary>
        /// Compared with the lower-cased scheme in EditUri and in redirect handling to pick the
        /// default port, 80 for http and 443 for https.
        /// </summary>
        internal const string HTTP_SCHEME = "http";
        internal const string HTTPS_SCHEME = "https";

        /// <summary>
        /// EditRequestHeaders adds the locale, organisation and market-type headers to every
        /// client; GetLastErrorWeb reads X_ERROR back from responses.
        /// </summary>
        internal const string AG_LOCALE = "AG-Locale";
        internal const string X_ERROR = "X-Error";
        internal const string AG_ORGID = "AG-OrgId";
        internal const string AG_MARKET_TYPE = "AG-MarketType";
        /// <summary>
        /// Sent as the text "-1" in the AG-OrgId header when no balancer organisation applies, for
        /// example for login and partner info.
        /// </summary>
        internal const int NO_AG_ORGID = -1;
        /// <summary>
        /// Resolved once, when the RequestBuilder type is first used, so the platform service must
        /// already be registered by then; later changes to MarketType are not picked up.
        /// </summary>
        internal static string StrMarketType = DependencyService.Get<IBasePlatformAgm>().MarketType.ToString();

        /// <summary>
        /// Index into apiPathArray: 1 selects "ApiMobile" and 0 selects "Api". Every builder except
        /// setTokenGcm uses this index; setTokenGcm always uses index 0.
        /// </summary>
        int versionApi = 1;
        string[] apiPathArray = new string[] { "Api", "ApiMobile" };

        #region классы для сериализации
        /// <summary>
        /// SerializeObject(this) serializes the runtime subclass, so each nested class's property
        /// names become the JSON keys exactly as written; renaming a property changes what the
        /// server receives.
        /// </summary>
        class BaseSerializeClass {
            public override string ToString() {
                return JsonConvert.SerializeObject(this);
            }
        }

        class ApiMobileLoginModel : BaseSerializeClass {
            public string login { get; set; }
            public string pass { get; set; }
            public int utcoffset { get; set; }
            public int carCount { get; set; }
            public string locale { get; set; }
            public string token2fa { get; set; }
            public string userCode { get; set; }
            public string deviceId { get; set; }
        }

        class SubNodesSerializeClass : BaseSerializeClass {
            public long id { get; set; }
            public int nodeType { get; set; }
            public string token { get; set; }
        }

        class FindSerializeClass : BaseSerializeClass {
            public int idc { get; set; }
            public string value { get; set; }
            public string token { get; set; }
        }

        class LastInfoSerializeClass : BaseSerializeClass {
            public long id { get; set; }
            public string token { get; set; }
        }

        class VirtualTreesSerializeClass : BaseSerializeClass {
            public int id { get; set; }
            public string token { get; set; }
        }

        class InfoSerializeClass : BaseSerializeClass {
            public long id { get; set; }
            public string sd { get; set; }
            public string ed { get; set; }
            public string token { get; set; }
        }

        class InfoStageSerializeClass : BaseSerializeClass {
            public long id { get; set; }
            public string sd { get; set; }
            public string ed { get; set; }
            public string token { get; set; }
            public string stageName { get; set; }
            public bool isGroup { get; set; }
        }

        class TokenGcmSerializeClass : BaseSerializeClass {
            public string token { get; set; }
            public string tokengcm { get; set; }
            public string tokengcmold { get; set; }
            public string deviceId { get; set; }
            public int pushServerType { get; set; }
        }

        class ReportSerializeClass : BaseSerializeClass {
            public string token { get; set; }
            public int id { get; set; }
            public string ids { get; set; }
            public string sd { get; set; }
            public string ed { get; set; }
            /// <summary>
            /// Json.NET writes null members by default, so a missing splitter index goes out as an
            /// explicit JSON null rather than being omitted.
            /// </summary>
            public int? tripSplitterIndex { get; set; }
            public int format { get; set; }
            public string reportID { get; set; }
        }
        #endregion

        #region Запросы из Dispatcher

        /// <summary>
        /// Login has no token yet and sends NO_AG_ORGID; the locale goes in the body here as well
        /// as in the AG-Locale header that every request carries.
        /// </summary>
        internal HttpClientAndContent login(string domain, string login, string password, int utcoffset, int carCount,
                string t2FA, string uCode, string devId) {
            //  Api/Login - старый вариант. ApiMobile/Login - новый вариант с поддержкой мобильных фич на стороне сервера
            string strPathApiMobile = apiPathArray[versionApi];
            string locale = AgmUtility.GetCurrentCulture(true);
            var paramApiMobile = new ApiMobileLoginModel() {
                login = login,
                pass = password,
                utcoffset = utcoffset,
                carCount = carCount,
                locale = locale,
                token2fa = t2FA,
                userCode = uCode,
                deviceId = devId
            };
            // Path.Combine joins with the platform separator, '/' on Android and iOS, giving
            // "ApiMobile/Login"; createRequest then puts the domain's own path in front of it.
            return createRequest(domain, Path.Combine(strPathApiMobile, "Login"), NO_AG_ORGID, paramApiMobile);
        }

        internal HttpClientAndContent setTokenGcm(string tokengcm, string tokengcmold, string deviceId, AGRequestParam requestParam) {
            var baseService = DependencyService.Get<IBasePlatformAgm>();
            var paramApiMobile = new TokenGcmSerializeClass {
                token = requestParam.token,
                tokengcm = tokengcm,
                tokengcmold = tokengcmold,
                deviceId = deviceId,
                pushServerType = (int)baseService.PushServerType
            };
            // Fixed to index 0, so this always posts to "Api/UpdateToken" whatever versionApi is
            // set to.
            string strPathApiMobile = apiPathArray[0];
            return createRequest(requestParam.domain, Path.Combine(strPathApiMobile, "UpdateToken"), requestParam.balancerOrgId, paramApiMobile);
        }

        internal HttpClientAndContent subNodes(long id, TypeSubNodes typeSubNodes, AGRequestParam requestParam) {
            var paramApiMobile = new SubNodesSerializeClass() {
                id = id, nodeType = (int)typeSubNodes, token = requestParam.token
            };
            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain, Path.Combine(strPathApiMobile, "SubNodes"), requestParam.balancerOrgId, paramApiMobile);
        }

        internal HttpClientAndContent find(int orgID, string query, AGRequestParam requestParam) {
            var paramApiMobile = new FindSerializeClass() {
                idc = orgID, value = query, token = requestParam.token
            };            
            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain, Path.Combine(strPathApiMobile, "Find"), requestParam.balancerOrgId, paramApiMobile);
        }

        /// <summary>
        /// Returns only a URL string and sends no request; the {2:d} and {3:d} formats print the id
        /// and node type as plain integers.
        /// </summary>
        internal string lastPosition(string domain, long ID, int type, string token) {
            string strPathApiMobile = apiPathArray[versionApi];
            return string.Format("{0}/{1}/LastPosition/{2:d}?nodeType={3:d}&token={4}", domain, strPathApiMobile, ID, type, token);
        }

        /// <summary>
        /// Dates use MapScriptToWeb.getMapDateTimeString, the same "yyyyMMdd-HHmm" pattern the POST
        /// bodies use, so the server reads both kinds of request alike.
        /// </summary>
        public string track(string domain, long ID, DateTime startTime, DateTime endTime, string token) {
            string strPathApiMobile = apiPathArray[versionApi];
            return string.Format("{0}/{1}/Track/{2:d}?sd={3}&ed={4}&token={5}", domain, strPathApiMobile, ID,
                    MapScriptToWeb.getMapDateTimeString(startTime), MapScriptToWeb.getMapDateTimeString(endTime), token);
        }

        /// <summary>
        /// The caller chooses the endpoint name, which is appended after "ApiMobile". The date
        /// pattern has minute precision, so two times that differ only in seconds produce the same
        /// sd or ed.
        /// </summary>
        internal HttpClientAndContent getInfoHttpPost(string path, long carID, DateTime startTime, DateTime endTime, AGRequestParam requestParam) {
            var paramApiMobile = new InfoSerializeClass() {
                id = carID,
                sd = startTime.ToString("yyyyMMdd-HHmm"),
                ed = endTime.ToString("yyyyMMdd-HHmm"),
                token = requestParam.token
            };

            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain,
                Path.Combine(strPathApiMobile, path), requestParam.balancerOrgId, paramApiMobile);
        }

        /// <summary>
        /// Same body as getInfoHttpPost plus the stage name and group flag, always sent to
        /// "ApiMobile/InfoStage".
        /// </summary>
        internal HttpClientAndContent getInfoStageHttpPost(string stageName, bool isGroup, long carID, DateTime startTime, DateTime endTime, AGRequestParam requestParam) {
            var paramApiMobile = new InfoStageSerializeClass() {
                id = carID,
                sd = startTime.ToString("yyyyMMdd-HHmm"),
                ed = endTime.ToString("yyyyMMdd-HHmm"),
                stageName = stageName,
                isGroup = isGroup,
                token = requestParam.token
            };

            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain,
                Path.Combine(strPathApiMobile, "InfoStage"), requestParam.balancerOrgId, paramApiMobile);
        }

        internal HttpClientAndContent getLastInfo(long ID, AGRequestParam requestParam) {
            var paramApiMobile = new LastInfoSerializeClass() {
                id = ID,
                token = requestParam.token
            };

            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain,
                Path.Combine(strPathApiMobile, "GetLastInfo"), requestParam.balancerOrgId, paramApiMobile);
        }

        /// <summary>
        /// ids is forwarded as one string, unparsed; format and reportID are also passed through
        /// unchanged.
        /// </summary>
        internal HttpClientAndContent getReport(int id, string ids, DateTime startTime, DateTime endTime,
                    int? tripSplitterIndex, int format, string reportID, AGRequestParam requestParam)
        {
            var paramApiMobile = new ReportSerializeClass {
                token = requestParam.token,
                id = id,
                ids = ids,
                sd = startTime.ToString("yyyyMMdd-HHmm"),
                ed = endTime.ToString("yyyyMMdd-HHmm"),
                tripSplitterIndex = tripSplitterIndex,
                format = format,
                reportID = reportID
            };

            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain,
                Path.Combine(strPathApiMobile, "GetReport"), requestParam.balancerOrgId, paramApiMobile);
        }

        internal HttpClientAndContent getAboutPartner(string domain) {
            // The path has no Api prefix, and the null body makes createRequest store null JSON,
            // so ClientPostAsync posts with no content.
            return createRequest(domain, "About/Partner", NO_AG_ORGID, null);
        }

        #endregion

        internal HttpClientAndContent getVirtualTrees(int ID, AGRequestParam requestParam) {
            var paramApiMobile = new VirtualTreesSerializeClass() {
                id = ID,
                token = requestParam.token
            };

            string strPathApiMobile = apiPathArray[versionApi];
            return createRequest(requestParam.domain,
                Path.Combine(strPathApiMobile, "GetVirtualTrees"), requestParam.balancerOrgId, paramApiMobile);
        }

        #region Статические функции общего пользования

        /// <summary>
        /// Returns the first X-Error header value of the response, or an empty string when the
        /// response is null or has no such header.
        /// </summary>
        internal static string GetLastErrorWeb(HttpResponseMessage httpResponse) {
            if (httpResponse != null && httpResponse.Headers.Contains(X_ERROR)) {
                IEnumerable<string> values = httpResponse.Headers.GetValues(X_ERROR);
                if (values != null) {
                    string[] arrayHeader = values.ToArray();
                    if (arrayHeader != null && arrayHeader.Length > 0) {
                        return arrayHeader[0];
                    }
                }
            }
            return String.Empty;
        }
        #endregion

        /// <summary>
        /// Splits the work between two paths. onlyLocal keeps the endpoint path without the
        /// domain's own path, and HttpResponseParam uses it later to recover the domain. url is the
        /// full path that is posted. For a domain whose path is "/agm" and endpoint
        /// "ApiMobile/Find", onlyLocal is "ApiMobile/Find" and url is "/agm/ApiMobile/Find".
        /// </summary>
        private HttpClientAndContent createRequest(string domain, string url, int balancerOrgId, BaseSerializeClass baseSerializeClass) {
            Uri uri = new Uri(domain);
            // Only port 80 is left out, so an https domain on port 443 keeps ":443" in this base
            // address, unlike the result of EditUri.
            string strDomain = uri.Scheme + "://" + uri.IdnHost + (uri.Port != 80 ? ":" + uri.Port.ToString() : string.Empty);
            var onlyLocal = url;
            // LocalPath is "/" when the domain has no path, which gives "/ApiMobile/Find"; url
            // must stay relative, or Path.Combine would drop the domain path.
            url = Path.Combine(uri.LocalPath, url);
            string strPostJson = null;
            if (baseSerializeClass != null) {
                strPostJson = baseSerializeClass.ToString();
            }
            return new HttpClientAndContent(new Uri(strDomain), strPostJson, onlyLocal, url, balancerOrgId);
        }

        /// <summary>
        /// Uses a throwaway builder; the account supplies domain and token, and the detail
        /// properties supply the period.
        /// </summary>
        internal static string getUrlAddressForTrack(Account account, Car car, DetailProps detailProps) {
            RequestBuilder builder = new RequestBuilder();
            return builder.track(account.strDomain, car.id, detailProps.startDate, detailProps.endDate, account.token);
        }

        /// <summary>
        /// Any failure becomes a result with ok false and the exception message. That includes a
        /// network error, a non-success status thrown by EnsureSuccessStatusCode, or JSON that
        /// cannot be parsed, so callers never see an exception.
        /// </summary>
        public async Task<ResultSetTokenGcm> TokenGcm(string tokengcm, string tokengcmold, string deviceId, AGRequestParam requestParam) {
            ResultSetTokenGcm value;
            try {
                var request = setTokenGcm(tokengcm, tokengcmold, deviceId, requestParam);
                var Answer = await request.GetHttpResponseMessage();
                value = JsonConvert.DeserializeObject<ResultSetTokenGcm>(await Answer.response.Content.ReadAsStringAsync());
            }
            catch (Exception exp) {
                value = new ResultSetTokenGcm() { ok = false, msg = exp.Message };
            }
            return value;
        }

        /// <summary>
        /// Returns null on any failure, so callers must treat null as "no partner info" rather than
        /// as an error they can inspect.
        /// </summary>
        internal async Task<PartnerInfo> GetPartnerInfo(string domain) {
            PartnerInfo value = null;
            try {
                var request = this.getAboutPartner(domain);
                var Answer = (await request.GetHttpResponseMessage());
                var Content = await Answer.response.Content.ReadAsStringAsync();
                value = JsonConvert.DeserializeObject<PartnerInfo>(Content);
            }
            catch (Exception) { value = null; }
            return value;
        }

        /// <summary>
        /// Reduces a URI to scheme, host and a port that is shown only when it is not the scheme's
        /// default; the path and query are dropped. A port of 443 on https disappears, while 8080
        /// on http is kept. Schemes other than http and https keep any port other than -1.
        /// </summary>
        internal static Uri EditUri(Uri uri) {
            int portDefault = -1;
            string sScheme = uri.Scheme.ToLower();
            if (sScheme == RequestBuilder.HTTP_SCHEME) {
                portDefault = 80;
            }
            else if (sScheme == RequestBuilder.HTTPS_SCHEME) {
                portDefault = 443;
            }
            string strDomain = uri.Scheme + "://" + uri.IdnHost + (uri.Port != portDefault ? ":" + uri.Port.ToString() : string.Empty);
            return new Uri(strDomain);
        }
    }

    /// <summary>
    /// Обертка для запросов
    /// </summary>
    class HttpClientAndContent {
        /// <summary>
        /// Used when a caller passes TimeSpan.Zero, which the parameterless GetHttpResponseMessage
        /// always does.
        /// </summary>
        internal const int DEFAULT_TIMEOUT = 90; // seconds

        /// <summary>
        /// Replaced with the new host when a redirect is followed, so it persists for the rest of
        /// this instance's life.
        /// </summary>
        Uri _baseAddress;
        string _jsonData;

        internal string url;
        internal string onlyLocal;
        internal int balancerOrgId;

        /// <summary>
        /// Prefers the native handler from the platform provider and falls back to a default
        /// HttpClientHandler when no provider or handler is available.
        /// </summary>
        internal static HttpClientHandler GetHttpClientHandler() {
            var nativeHttpClientHandlerProvider = DependencyService.Get<INativeHttpClientHandlerProvider>();
            HttpClientHandler clientHandler = nativeHttpClientHandlerProvider?.Get();
            if (clientHandler == null) {
                clientHandler = new HttpClientHandler();
            }
            return clientHandler;
        }

        internal static HttpClient CreateHttpClient(Uri BaseAddress, TimeSpan timeout, int balancerOrgId)
        {
            HttpClientHandler clientHandler = HttpClientAndContent.GetHttpClientHandler();                
            // Automatic redirects are turned off so that 301, 302 and 307 responses come back to
            // ClientPostAsync, which re-posts the JSON body and the custom headers to the new
            // address.
            clientHandler.AllowAutoRedirect = false;
                    
            var client = new HttpClient(clientHandler);
            // TimeSpan.Zero means "use the default", so a zero timeout can never be set on the
            // client itself.
            if (timeout != TimeSpan.Zero) {
                client.Timeout = timeout;
            }
            else {
                client.Timeout = TimeSpan.FromSeconds(DEFAULT_TIMEOUT);
            }
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", App.curUserAgent);
            client.BaseAddress = BaseAddress;
            EditRequestHeaders(client.DefaultRequestHeaders, balancerOrgId);
            return client;
        }

        /// <summary>
        /// Headers.Add validates the values, so a header value it rejects throws here, before any
        /// request is sent.
        /// </summary>
        internal static void EditRequestHeaders(HttpRequestHeaders keyValuePairs, int balancerOrgId) {
            string locale = AgmUtility.GetCurrentCulture(true);
            keyValuePairs.Add(RequestBuilder.AG_LOCALE, locale);
            keyValuePairs.Add(RequestBuilder.AG_ORGID, balancerOrgId.ToString());
            keyValuePairs.Add(RequestBuilder.AG_MARKET_TYPE, RequestBuilder.StrMarketType);
        }

        internal HttpClientAndContent(Uri baseAddress, string jsonData, string onlyLocal, string url, int balancerOrgId) {
            _baseAddress = baseAddress;
            _jsonData = jsonData;
            this.url = url;
            this.onlyLocal = onlyLocal;
            this.balancerOrgId = balancerOrgId;
        }

        /// <summary>
        /// Both overloads return only after any redirects have been followed and the final status
        /// has been checked.
        /// </summary>
        internal async Task<HttpResponseParam> GetHttpResponseMessage() {
            return await ClientPostAsync(TimeSpan.Zero);
        }

        internal async Task<HttpResponseParam> GetHttpResponseMessage(TimeSpan Timeout) {
            return await ClientPostAsync(Timeout);
        }

        /// <summary>
        /// EnsureSuccessStatusCode throws for any status outside 200 to 299. That includes a
        /// redirect that is still pending when the redirect limit runs out.
        /// </summary>
        async Task<HttpResponseParam> ClientPostAsync(TimeSpan timeout) {
            HttpResponseMessage Response = await ClientPostAsync(null, new ParamRedirect(timeout));
            Response.EnsureSuccessStatusCode();
            return new HttpResponseParam(Response, onlyLocal);
        }

        /// <summary>
        /// Recursive redirect follower. The same ParamRedirect instance is passed down the
        /// recursion, so its counter limits the whole chain, not each level.
        /// </summary>
        async Task<HttpResponseMessage> ClientPostAsync(Uri uriRedirect, ParamRedirect paramRedirect) {
            // The counter starts at 10 and drops before each post. After post k it is 10 − k, and
            // a redirect is followed only while that is above zero. So at most 10 posts are made
            // and 9 redirects are followed; the tenth response is returned as it is.
            paramRedirect.maxStackRedirect--;
            HttpContent postContent = null;

            // A new StringContent is built on every attempt because the content from the previous
            // post has already been sent with that request.
            if (!String.IsNullOrEmpty(_jsonData)) {
                postContent = new StringContent(_jsonData, System.Text.Encoding.UTF8, "application/json");
            }
            HttpResponseMessage Response;
            if (uriRedirect != null) {
                int portDefault = -1;
                string sScheme = uriRedirect.Scheme.ToLower();
                if (sScheme == RequestBuilder.HTTP_SCHEME) {
                    portDefault = 80;
                }
                else if (sScheme == RequestBuilder.HTTPS_SCHEME) {
                    portDefault = 443;
                }
                // Rebuilds the base address with the same default-port rule as EditUri and stores
                // it in _baseAddress.
                _baseAddress = new Uri(uriRedirect.Scheme + "://" + uriRedirect.IdnHost + (uriRedirect.Port != portDefault ? ":" + uriRedirect.Port.ToString() : string.Empty));
                using (var client = CreateHttpClient(_baseAddress, paramRedirect.timeout, balancerOrgId)) {
                    // Only the LocalPath of the redirect target is posted, so any query string in
                    // the Location header is not sent.
                    Response = await client.PostAsync(uriRedirect.LocalPath, postContent);
                }
            }
            else {
                using (var client = CreateHttpClient(_baseAddress, paramRedirect.timeout, balancerOrgId)) {
                    Response = await client.PostAsync(url, postContent);
                }
            }
            // Only 301, 302 and 307 are followed; 303, 308 and other statuses are returned as
            // received.
            if (Response.StatusCode == HttpStatusCode.Found || Response.StatusCode == HttpStatusCode.Moved || Response.StatusCode == HttpStatusCode.RedirectKeepVerb) {
                if (paramRedirect.maxStackRedirect > 0) {
                    // A relative Location is resolved against the address that answered.
                    Response = await ClientPostAsync(new Uri(Response.RequestMessage.RequestUri, Response.Headers.Location), paramRedirect);
                }
            }

            return Response;
        }

        /// <summary>
        /// Holds the redirect budget and timeout shared by every level of one ClientPostAsync call.
        /// </summary>
        class ParamRedirect {
            internal int maxStackRedirect;
            internal TimeSpan timeout;

            internal ParamRedirect(TimeSpan timeout) {
                maxStackRedirect = 10;
                this.timeout = timeout;
            }
        }
    }

    class HttpResponseParam {
        internal HttpResponseMessage response;
        internal string domain;

        internal HttpResponseParam(HttpResponseMessage response, string onlyLocal) {
            this.response = response;
            string StrCalulateDomain = response.RequestMessage.RequestUri.ToString();
            // Removes the endpoint path from the final request URI and trims trailing '/', '\\'
            // and spaces. After a redirect this yields the domain that finally answered, for
            // example the part before "/ApiMobile/Find" on the new host.
            this.domain = StrCalulateDomain.Replace(onlyLocal, "").TrimEnd(new char[] {'/','\\',' '});
        }
    }

    /// <summary>
    /// Starts with no error and an empty message; InitError is the only way to set both values,
    /// because the setters are private.
    /// </summary>
    class BaseServerResult {
        internal BaseServerResult() {
            IsError = false;
            StrError = String.Empty;
        }

        internal bool IsError {
            get;
            private set;
        }

        /// <summary>
        /// Текст ошибки
        /// </summary>
        internal string StrError {
            get;
            private set;
        }

        internal void InitError(string sError) {
            this.IsError = true;
            this.StrError = sError;
        }
    }

    /// <summary>
    /// Bundles what every authenticated builder method needs: server domain, session token and
    /// balancer organisation id for the AG-OrgId header.
    /// </summary>
    public class AGRequestParam {
        internal string domain;
        internal string token;
        internal int balancerOrgId;

        internal AGRequestParam(Account account) {
            this.domain = account.strDomain;
            this.token = account.token;
            this.balancerOrgId = account.currentIdOrg;
        }

        public AGRequestParam(string domain, string token, int balancerOrgId) {
            this.domain = domain;
            this.token = token;
            this.balancerOrgId = balancerOrgId;
        }

        /// <summary>
        /// Without an organisation id the AG-OrgId header carries NO_AG_ORGID, that is "-1".
        /// </summary>
        public AGRequestParam(string domain, string token) {
            this.domain = domain;
            this.token = token;
            this.balancerOrgId = RequestBuilder.NO_AG_ORGID;
        }
    }

    /// <summary>
    /// The defaults hold when the server leaves a key out: ok stays false and msg stays null.
    /// </summary>
    public class ResultSetTokenGcm {
        [JsonProperty(PropertyName = "ok")]
        public bool ok = false;
        [JsonProperty(PropertyName = "msg")]
        public string msg = null;
    }

}
