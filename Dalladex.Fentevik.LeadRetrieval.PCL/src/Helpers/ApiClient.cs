using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.LeadRetrieval;
using Dalladex.Fentevik.LeadRetrieval.PCL.Helpers.Extensions;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Dalladex.Fentevik.LeadRetrieval.PCL.Helpers
{
    public static class ApiClient
    {
        #region UserAccount

        public static ApiCommandResult<UserAccountStatusModel> GetUserAccountStatus(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return null;
                }

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("email", email)
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<UserAccountStatusModel>("GetUserAccountStatus", null, null, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> LogIn(string email = "", string password = "")
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    email = Settings.Instance.Email;
                }
                
                if (string.IsNullOrEmpty(password))
                {
                    password = Settings.Instance.Password;
                }
                
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(email, password));

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<bool>("LogIn", false, jsonPostData).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> SendResetPasswordEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return null;
                }

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("email", email)
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<bool>("SendResetPasswordEmail", false, null, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> SendActivationEmail(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    return null;
                }

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("email", email)
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<bool>("SendActivationEmail", false, null, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> Register(string email, string password)
        {
            if (string.IsNullOrEmpty(email))
            {
                email = Settings.Instance.Email;
            }
            
            if (string.IsNullOrEmpty(password))
            {
                password = Settings.Instance.Password;
            }
            
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                return null;
            }

            var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(email, password));

            // Need to do .Result because this function isn't async (setting it to async would mean that all calling
            // functions would also need to be async, the calls would function the same regardless of whether they
            // are deemed "async" function calls
            return ExecuteApiCall<bool>("Register", false, jsonPostData).Result;
        }
        #endregion

        #region Registration

        public static ApiCommandResult<List<RegistrationListModel>> GetRegistrationList(int eventId, int exhibitorId)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<List<RegistrationListModel>>("GetRegistrantList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }
        #endregion

        #region Lead

        public static ApiCommandResult<List<LeadDetailsSummaryModel>> GetLeadList(int eventId, int exhibitorId)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<List<LeadDetailsSummaryModel>>("GetLeadList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<LeadDetailsModel> GetLeadDetails(int registrationId = 0, string registrationCode = "")
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", SelectedEvent.Instance.Event.EventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", SelectedEvent.Instance.Event.ExhibitorId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationId", registrationId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationCode", registrationCode),
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<LeadDetailsModel>("GetLeadDetails", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> DeleteLead(int registrationId)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new LeadSearchModel(Settings.Instance.Email, Settings.Instance.Password)
                {
                    EventId = SelectedEvent.Instance.Event.EventId, 
                    ExhibitorId = SelectedEvent.Instance.Event.ExhibitorId, 
                    RegistrationId = registrationId
                });

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<bool>("DeleteLead", false, jsonPostData).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<LeadDetailsModel> CaptureLead(int eventId, int exhibitorId, string registrationCode)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationCode", registrationCode)
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<LeadDetailsModel>("CaptureLead", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> UpdateLead(int leadId, int rating, string notes)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new UpdateLeadModel(Settings.Instance.Email, Settings.Instance.Password)
                {
                    EventId = SelectedEvent.Instance.Event.EventId,
                    LeadId = leadId,
                    ExhibitorId = SelectedEvent.Instance.Event.ExhibitorId,
                    Rating = rating,
                    Notes = notes
                });

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<bool>("UpdateLead", false, jsonPostData).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<bool> SendLeadListEmail(int eventId, int exhibitorId, string email, EmailFileType fileType)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("email", email),
                    new KeyValuePair<string, string>("fileType", fileType.ToString())
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<bool>("SendLeadListEmail", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        #endregion

        #region Event

        public static ApiCommandResult<List<EventSummaryModel>> GetEventList()
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<List<EventSummaryModel>>("GetEventList", null, jsonPostData).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        public static ApiCommandResult<EventSummaryModel> GetEventSummary(int eventId)
        {
            try
            {
                if (!Settings.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var jsonPostData = JsonConvert.SerializeObject(new CredentialsModel(Settings.Instance.Email, Settings.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(CultureInfo.InvariantCulture))
                };

                // Need to do .Result because this function isn't async (setting it to async would mean that all calling
                // functions would also need to be async, the calls would function the same regardless of whether they
                // are deemed "async" function calls
                return ExecuteApiCall<EventSummaryModel>("GetEventSummary", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }
        }

        #endregion

        #region Generic
        /// <summary>
        /// This is the base function to call the API.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="command">This is the api command string</param>
        /// <param name="defaultValue">The object to return in the "Data" field of the "ApiCommandResult" if the command fails.</param>
        /// <param name="jsonPostData">This string is the json of the payload if this is an httpPst type function call</param>
        /// <param name="queryStringParams">This is the list of KeyValuePairs for all the query string parameters</param>
        /// <returns></returns>
        private static async Task<ApiCommandResult<T>> ExecuteApiCall<T>(string command, T defaultValue, string jsonPostData, List<KeyValuePair<string, string>> queryStringParams = null)
        {
            string uriBase = Environment.GetEnvironmentVariable("FENTEVIK_LEAD_API_URL") ?? @"https://api.leadcapture.example/leadretrieval/v1/";
            
            var result = new ApiCommandResult<T>
            {
                Data = defaultValue
            };

            if (string.IsNullOrEmpty(command))
            {
                result.ResultCode = ResultCodes.GeneralError;
                return result;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    client.BaseAddress = new Uri(uriBase);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.Timeout = TimeSpan.FromSeconds(30);

                    var url = command;
                    if (queryStringParams != null)
                    {
                        for (var index = 0; index < queryStringParams.Count; index++)
                        {
                            var prefix = index == 0 ? "?" : "&";
                            var param = queryStringParams[index];
                            url += $"{prefix}{Uri.EscapeDataString(param.Key ?? string.Empty)}={Uri.EscapeDataString(param.Value ?? string.Empty)}";
                        }
                    }

                    var content = jsonPostData == null
                        ? null
                        : new StringContent(jsonPostData, Encoding.Unicode, "application/json");

                    var httpResult = await client.PostAsync(url, content).ConfigureAwait(false);

                    if (!httpResult.IsSuccessStatusCode)
                    {
                        result.ResultCode = ResultCodes.GeneralError;
                        return result;
                    }

                    var stringToJson = httpResult.Content.ReadAsStringAsync().Result;
                    result = JsonConvert.DeserializeObject<ApiCommandResult<T>>(stringToJson);
                }
            }
            catch (Exception exc)
            {
                exc.LogException();
                return null;
            }

            return result;
        }
        #endregion
    }
}
