using System.Net.Http.Headers;

using APP_FENROTIA_SignalR.Helpers;
using APP_FENROTIA_SignalR.Model;
using APP_FENROTIA_SignalR.Service;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using System.Text;

namespace APP_FENROTIA_SignalR.Data.Client
{
    /// <summary>
    /// Wraps the backend account and device endpoints, turning HTTP outcomes into OperationResult,
    /// ApiResponse or null so the app never has to inspect status codes itself.
    /// </summary>
    public class APPSNTLAPIClient : IAPPSNTLAPIClient
    {

        /// <summary>
        /// declaration of HttpClient (object instance used to send HTTPRequest and receive corresponding respond) 
        /// Constructor -> initialise value of HTTP
        /// </summary>
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Logger instance 
        /// </summary>
        private readonly ILogger<APPSNTLAPIClient> _logger;

        /// <summary>
        /// Constructor
        /// httpClient used to send http request
        /// </summary>
        public APPSNTLAPIClient(IHttpClientFactory httpClientFactory, ILogger<APPSNTLAPIClient> logger)
        {
            // The named client decides base address and handlers, so relative paths used below
            // resolve against whatever that registration configures.
            _httpClient = httpClientFactory.CreateClient(a.hi.뉱뉺());
            _logger = logger;
        }

        /// <summary>
        /// async method to delete user
        /// - initialisation of string variable that combine API endpoint with user's Id
        /// string interpolation - format specifier - own generic format (replace string it within it)
        /// - call delete http method which is asynchronous
        /// - when task finished - wait for HttpReponseMessage then return it
        /// - IsSuccessStatusCode (property) -> true if response status code is in success range 200-299 Http Status Code
        /// - create instance of OperationResult setting IsSuccessful = True to indicate success operation
        /// - OperationResult = encapsulate information about success or failure of operations
        /// - else block executes
        /// - Http200 Ok
        /// - Http201 Created
        /// - Http202 Accepted
        /// - Http204 No Content
        /// - read from http response body asynchronously and retrieve it as string (error message etc)
        /// - OpeationResult instance set with message
        /// </summary>
        public async Task<OperationResult> DeleteUserAsync(int userId)
        {
            // The user id is appended directly after the route prefix, so the prefix must end with
            // the separator the route expects; an id of 0 or a negative id is still sent as is.
            string requestUri = $"{a.hi.닁닎()}{a.hi.닁뉷()}{userId}";
            var response = await _httpClient.DeleteAsync(requestUri);
            if (response.IsSuccessStatusCode) // == true
            {
                return new OperationResult
                {
                    IsSuccessful = true
                };
            }
            else
            {
                // The raw response body becomes part of the message, so an empty body leaves only
                // the prefix text.
                string errorContent = await response.Content.ReadAsStringAsync();
                return new OperationResult
                {
                    IsSuccessful = false,
                    Message = $"{a.hi.닁뉾()}{errorContent}"
                };
            }
        }

        /// <summary>
        /// Instance of ActivationResponse is created as result of activation of new device into application for notification purposes
        /// Asynchronous Methode using native HTTP communication system whose purpose is to send http request into authentication API in order to retrieve
        /// activation token
        /// - execute non blocking HttpGet request (encapsulate the execution within the task)
        /// - Test of response encapsulation (boolean)
        /// YES =>
        /// - read content of response and deserialize from JSON format into ActivationResponse object and finally return it
        /// NO =>
        /// - return null if status code not indicating success
        /// - GetAwaiter -> task are awaitable = synchric semantic / imminatif imperative
        /// - asynchronous pattern / awaiter pattern implmentation exist for class / struc => you can execute the methods from the right hand of await without needing casting + only way
        /// </summary>
        public async Task<ActivationResponse> GetActivationTokenAsync()
        {
            // Any exception, including network failures and malformed JSON, is logged and reported
            // as null, so callers must treat null as "no token" rather than expect an exception.
            try{
                var response = await _httpClient.GetAsync(a.hi.닁닂());
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var activationResponse = JsonConvert.DeserializeObject<ActivationResponse>(content);
                    // A body of "null" or an empty body deserializes to null; that case is logged
                    // separately from transport errors.
                    if (activationResponse == null)
                    {
                        _logger.LogError(a.hi.닁늞());
                        return null;
                    }
                    else
                    {
                        return activationResponse;
                    }
                }
                else
                {
                    // A non-success status returns null without logging, so it cannot be told
                    // apart from the deserialization failure by the caller.
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, a.hi.닁늉());
                return null;
            }
        }

        /// <summary>
        /// method to update user's password
        /// - validate the request sended by user
        /// </summary>
        public async Task<ApiResponse> UpdatePasswordAsync(UpdatePasswordRequest request)
        {
            // A null request is rejected before any network call and reported with the same
            // localized text as a 400 response.
            if (request == null)
            {
                _logger.LogWarning(a.hi.닁늇());
                return new ApiResponse
                {
                    Success = false,
                    Message = APP_FENROTIA_SignalR.Resources.Strings.AppResources.InvalidRequest
                };
            }
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, a.hi.닁늬());
                // The endpoint path is passed as a structured logging argument, so the message
                // template must contain a matching placeholder.
                _logger.LogInformation(a.hi.닁늘(), a.hi.닁뉚());
                var response = await _httpClient.PostAsync(a.hi.닁뉚(), content);
                // When the first condition fails the response is non-null here, because PostAsync
                // returns a response or throws.
                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    // The body is expected to be a BaseResponse<bool>; a body of "null" leaves
                    // result null and the next access throws, which the catch turns into
                    // ServerError.
                    var result = JsonConvert.DeserializeObject<BaseResponse<bool>>(responseContent);
                    _logger.LogInformation(a.hi.닁뉡());

                    ApiResponse apiResponse = new ApiResponse
                    {
                        Success = result.Success
                    };
                    // A MessageKey is looked up in the app resources first; an unknown key falls
                    // back to the server's own Message, and an empty key uses Message directly.
                    apiResponse.Message = string.IsNullOrEmpty(result.MessageKey)
                                        ? result.Message
                                        : (APP_FENROTIA_SignalR.Resources.Strings.AppResources.ResourceManager.GetString(result.MessageKey)
                                        ?? result.Message);
                    return apiResponse;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = APP_FENROTIA_SignalR.Resources.Strings.AppResources.InvalidRequest
                    };
                }
                else
                {
                    return new ApiResponse
                    {
                        Success = false,
                        Message = APP_FENROTIA_SignalR.Resources.Strings.AppResources.ServerError
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, a.hi.닁늢());
                return new ApiResponse
                {
                    Success = false,
                    Message = APP_FENROTIA_SignalR.Resources.Strings.AppResources.ServerError
                };
            }
        }


        /// <summary>
        /// method to update user profile
        /// Logic:
        /// - check if request is null => return failed OperationResult if yes
        /// - serialise request into JSON using JsonConvert
        /// - create HTTP request message with specified request json format
        /// - use Http client to send message and waiting for reponse asynchronously
        /// - after request succeed => displayed success information
        /// -- if fail => status code from response displayed as well, message etc
        /// - end of methode, displayed success or failed -> OperationResult with information
        /// </summary>
        public async Task<OperationResult> UpdateUserProfileAsync(UpdateUserProfileRequest request)
        {
            // Null requests are answered locally with a failed result and no HTTP call.
            if (request == null)
            {
                _logger.LogWarning(a.hi.닁닊());
                return new OperationResult
                {
                    IsSuccessful = false,
                    Message = a.hi.닍닉()
                };
            }

            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, a.hi.닁늬());
                _logger.LogInformation(a.hi.닍뉔(), a.hi.닍뉱());
                var response = await _httpClient.PostAsync(a.hi.닍뉱(), content);
                if (response.IsSuccessStatusCode)
                {
                    _logger.LogInformation(a.hi.닍닁());
                    return new OperationResult
                    {
                        IsSuccessful = true,
                        Message = a.hi.닍닍()
                    };
                }
                else
                {
                    var errorContent = await response.Content.ReadAsStringAsync();
                    // Status code and body are logged, but the caller receives only a fixed
                    // failure message, not the server text.
                    _logger.LogWarning(a.hi.닍뉦(), response.StatusCode, errorContent);
                    return new OperationResult
                    {
                        IsSuccessful = false,
                        Message = a.hi.닍늿()
                    };
                }
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, a.hi.닍뉒());
                // Unlike the other methods here, exceptions are logged and rethrown, so callers
                // must handle network errors themselves.
                throw;
            }
        }
    }
}
