/*
 * Wraps each command of the remote guide API in a static method that returns an ApiCommandResult.
 * Every public method follows the same path. It first checks any guard (signed-in user, selected
 * event, non-empty argument). It then builds a JSON body, usually the credentials stored in
 * SettingsHelper.Instance or a model that carries them. Next it builds query parameters, most
 * often the event id taken from SelectedEventHelper.Instance.EventInfo. Finally it passes both to
 * ExecuteApiCall, which POSTs them to the command name under UriBase and deserializes the reply.
 * All methods except UpdateAzureNotificationsTags block on the task's Result, so callers wait for
 * the round trip. Guard failures and caught exceptions return null, which callers must tell apart
 * from a result whose ResultCode reports ConnectionError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Dalladex.Fentevik.Api.Models;
using Dalladex.Fentevik.Api.Models.Common.FormElements;
using Dalladex.Fentevik.Api.Models.Guide;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Newtonsoft.Json;

namespace Dalladex.Fentevik.Guide.PCL.Helpers
{
    /// <summary>
    /// The class holds no fields of its own. Everything a call depends on comes from two
    /// singletons: SettingsHelper.Instance for the email and password, and
    /// SelectedEventHelper.Instance for the current event. Those must be filled before event-scoped
    /// or credentialed commands are called. When they are not, a call either fails a guard and
    /// returns null, or sends empty credentials or a missing event to the server. The only state
    /// here is the computed base address.
    /// </summary>
    public static class GuideApiClient
    {
        private static string UriBase => Environment.GetEnvironmentVariable("FENTEVIK_GUIDE_API_URL") ?? @"https://api.fentevik.example/guide/v1/";


        

        #region LogInAndOut Commands 

        /// <summary>
        /// Looks up an account by email without sending any credentials: the body is null and the
        /// email travels only in the query string. The Data default is null, so a non-success HTTP
        /// status yields ConnectionError with null Data.
        /// </summary>
        public static ApiCommandResult<UserAccountStatusModel> GetUserAccountStatus(string email)
        {
            try
            {
                // A null or empty email returns null before any request, so callers see the same
                // null they would get from a caught exception.
                if (string.IsNullOrEmpty(email))
                {
                    return null;
                }
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("email", email)
                };
                return ExecuteApiCall<UserAccountStatusModel>("GetUserAccountStatus", null, null, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Signs in with the given or stored credentials and returns the server's int? result,
        /// whose meaning is defined by the server. Nothing is written back to SettingsHelper here,
        /// so a caller that wants the credentials kept must store them itself.
        /// </summary>
        public static ApiCommandResult<int?> LogIn(string email = "", string password = "")
        {
            try
            {
                // Each argument falls back on its own. Calling LogIn(password: "x") uses the
                // stored email with "x". Calling LogIn() uses both stored values.
                email = string.IsNullOrEmpty(email) ? SettingsHelper.Instance.Email : email;
                password = string.IsNullOrEmpty(password) ? SettingsHelper.Instance.Password : password;
                // This check runs after the fallback, so null comes back only when neither the
                // argument nor the stored setting supplies a value.
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(email, password);
                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);
                // No query string is sent. The credentials are only in the JSON body.
                return ExecuteApiCall<int?>("LogIn", null, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }


        /// <summary>
        /// Registers a new account from the given or stored email and password, with the same
        /// per-argument fallback and empty check as LogIn.
        /// </summary>
        public static ApiCommandResult<bool> RegisterNewUser(string email = "", string password = "")
        {
            try
            {
                email = string.IsNullOrEmpty(email) ? SettingsHelper.Instance.Email : email;
                password = string.IsNullOrEmpty(password) ? SettingsHelper.Instance.Password : password;
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    return null;
                }
                var registerNewUserApiModel = new RegisterNewUserApiModel(email, password);
                var jsonPostData = JsonConvert.SerializeObject(registerNewUserApiModel);
                // The false default only shows up in Data when the server answers with a
                // non-success status. On success, Data is whatever the server's JSON says.
                return ExecuteApiCall<bool>("RegisterNewUser", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }


        /// <summary>
        /// Asks the server to send an activation mail to the address. Only the email is sent, as a
        /// query parameter with no body and no credentials. An empty or null email returns null
        /// before any request.
        /// </summary>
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
                // The reply's Data is false on a non-success status. A null return means either
                // the empty-email guard or an exception.
                return ExecuteApiCall<bool>("SendActivationEmail", false, null, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Same shape as SendActivationEmail but for a password reset. It needs no sign-in, so it
        /// can be used when the stored credentials are unknown.
        /// </summary>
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
                // The email is the only input, passed as an escaped query parameter with no
                // request body.
                return ExecuteApiCall<bool>("SendResetPasswordEmail", false, null, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sends a message for the currently selected event. The body wraps the stored email,
        /// password, selected event id and the message in a SendMessageModel.
        /// </summary>
        public static ApiCommandResult<bool> SendMessage(MessageModel messageToSend)
        {
            try
            {
                // IsUserSignedIn is checked before the event id is read. A signed-out user gets
                // null without the selected event being touched.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                // No null-conditional is used here. If EventInfo is null, this line throws and the
                // catch below logs it and returns null.
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var sendMessageModel = new SendMessageModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, selectedEventId, messageToSend);

                var jsonPostData = JsonConvert.SerializeObject(sendMessageModel);
                return ExecuteApiCall<bool>("SendMessage", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Asks the server to mail exported notes for a registration. Unlike most commands, the
        /// event id, registration id, recipient address and file type all go in the JSON body, not
        /// the query string.
        /// </summary>
        public static ApiCommandResult<bool> SendExportedEventNotesEmail(int registrationId, string toAddress, ExportFileType fileType)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                // The credentials go through the constructor and the remaining fields through the
                // initializer. All of these are serialized together into a single body.
                var emailCredentials = new SendExportedEventNotesEmailCredentials(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo.EventId,
                    RegistrationId = registrationId,
                    ToAddress = toAddress,
                    FileType = fileType
                };
                var jsonPostData = JsonConvert.SerializeObject(emailCredentials);
                return ExecuteApiCall<bool>("SendExportedEventNotesEmail", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sends a notification for the selected event. The name, text and selected registration
        /// option ids go in the body alongside the stored credentials.
        /// </summary>
        public static ApiCommandResult<bool> SendNotification(string notificationName, string notificationText, List<int> selectedRegistrationOptions)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                // The option list is serialized as given: a null list becomes a JSON null, and an
                // empty list is sent as an empty array.
                var sendNotificationModel = new SendNotificationModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, selectedEventId, notificationName, notificationText, selectedRegistrationOptions);

                var jsonPostData = JsonConvert.SerializeObject(sendNotificationModel);
                return ExecuteApiCall<bool>("SendNotification", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }


        #endregion

        #region Event Commands 

        /// <summary>
        /// Searches events without credentials or an event selection, so it works before sign-in.
        /// </summary>
        public static ApiCommandResult<List<EventListItemModel>> GetEventListItems(string searchTerm)
        {
            try
            {
                // No null check is made on searchTerm. ExecuteApiCall turns a null value into an
                // empty one, so null sends "searchTerm=".
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("searchTerm", searchTerm)
                };
                return ExecuteApiCall<List<EventListItemModel>>("GetEventListItems", null, null, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Fetches one event by the id passed in rather than the selected event, so it can be
        /// called before an event is chosen. The stored credentials are sent whether or not the
        /// user is signed in.
        /// </summary>
        public static ApiCommandResult<EventInfoModel> GetEventInfo(int eventId)
        {
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);
                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<EventInfoModel>("GetEventInfo", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Event Agenda - Session Commands 

        /// <summary>
        /// Lists the selected event's sessions. The event id comes from SelectedEventHelper and the
        /// credentials from SettingsHelper. There is no sign-in check.
        /// </summary>
        public static ApiCommandResult<List<EventSessionSummaryModel>> GetEventSessionList()
        {
            try
            {
                // EventInfo is dereferenced directly. With no event selected and EventInfo null,
                // this throws, and the catch returns null after logging.
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<EventSessionSummaryModel>>("GetEventSessionList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets the sessions the signed-in attendee is registered for in the selected event. Only
        /// the event id goes in the query string, with the credentials in the body.
        /// </summary>
        public static ApiCommandResult<RegisteredSessionsForAttendeeModel> GetRegisteredSessionsForAttendee()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<RegisteredSessionsForAttendeeModel>("GetRegisteredSessionsForAttendee", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one session of the selected event. Both the event id and the session id are sent as
        /// invariant-culture query parameters.
        /// </summary>
        public static ApiCommandResult<EventSessionDetailModel> GetEventSessionDetail(int sessionId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var jsonPostData = JsonConvert.SerializeObject(new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password));

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                   new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                // The detail result's Data defaults to null, so a non-success status gives
                // ConnectionError with no model.
                return ExecuteApiCall<EventSessionDetailModel>("GetEventSessionDetail", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Speaker Commands
        /// <summary>
        /// Lists the selected event's speakers, but first checks that an event is selected.
        /// </summary>
        public static ApiCommandResult<List<EventSpeakerSummaryModel>> GetEventSpeakerList()
        {
            try
            {
                // The null-conditional turns a missing EventInfo into a null int?, which the next
                // check turns into a null return with no request. This differs from the methods
                // that dereference EventInfo directly and rely on the catch.
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<EventSpeakerSummaryModel>>("GetEventSpeakerList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one speaker of the selected event. It has no event guard, so a null EventInfo ends
        /// in the catch with a null return.
        /// </summary>
        public static ApiCommandResult<EventSpeakerDetailModel> GetEventSpeakerDetail(int eventSpeakerId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);
                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                   new KeyValuePair<string, string>("eventSpeakerId", eventSpeakerId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                  
                };

                return ExecuteApiCall<EventSpeakerDetailModel>("GetEventSpeakerDetail", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Attendee Commands 

        /// <summary>
        /// Lists attendees of the selected event, sending the event id and the stored credentials.
        /// </summary>
        public static ApiCommandResult<List<EventAttendeeListItemModel>> GetEventAttendeeList()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<EventAttendeeListItemModel>>("GetEventAttendeeList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Looks up an attendee of the selected event by email. The email goes in the query string
        /// next to the event id.
        /// </summary>
        public static ApiCommandResult<AttendeeModel> GetAttendee(string email)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("email", email.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };

                return ExecuteApiCall<AttendeeModel>("GetAttendee", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Exhibitor Commands 
        /// <summary>
        /// Lists exhibitors of the selected event, returning null with no request when no event is
        /// selected.
        /// </summary>
        public static ApiCommandResult<List<EventExhibitorSummaryModel>> GetEventExhibitorList()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<EventExhibitorSummaryModel>>("GetEventExhibitorList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one exhibitor. It uses the same selected-event guard as the list call and sends
        /// both the event id and the exhibitor id.
        /// </summary>
        public static ApiCommandResult<EventExhibitorDetailModel> GetEventExhibitorDetail(int eventExhibitorId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                   new KeyValuePair<string, string>("eventExhibitorId", eventExhibitorId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                  
                };

                return ExecuteApiCall<EventExhibitorDetailModel>("GetEventExhibitorDetail", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Sponsor Commands 
        /// <summary>
        /// Lists sponsors of the selected event. Unlike GetEventSponsorDetail, it has no guard, so
        /// a missing EventInfo is handled only by the catch.
        /// </summary>
        public static ApiCommandResult<List<EventSponsorSummaryModel>> GetEventSponsorList()
        {
            try
            {
                
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<EventSponsorSummaryModel>>("GetEventSponsorList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one sponsor of the selected event, returning null early when no event is selected.
        /// </summary>
        public static ApiCommandResult<EventSponsorDetailModel> GetEventSponsorDetail(int eventSponsorId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                   new KeyValuePair<string, string>("eventSponsorId", eventSponsorId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                  
                };

                return ExecuteApiCall<EventSponsorDetailModel>("GetEventSponsorDetail", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Ticket Commands 

        /// <summary>
        /// Gets the signed-in user's ticket for the event id passed in, independent of the selected
        /// event.
        /// </summary>
        public static ApiCommandResult<MyTicketModel> GetMyTicket(int eventId)
        {
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);
                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                // A null Data with ConnectionError means the HTTP call did not succeed. A null
                // return means an exception was caught.
                return ExecuteApiCall<MyTicketModel>("GetMyTicket", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Poll Commands 

        /// <summary>
        /// Lists the polls a user can answer for one session of the selected event. The session id
        /// is sent under the key "selectedSessionId".
        /// </summary>
        public static ApiCommandResult<List<PollSummaryModel>> GetUserPollListForSession(int selectedSessionId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("selectedSessionId", selectedSessionId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<PollSummaryModel>>("GetUserPollListForSession", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets list of user polls for entire event. These polls are not related to any session.
        /// </summary>
        public static ApiCommandResult<List<PollSummaryModel>> GetUserPollListForEntireEvent()
        {
            // Only the event id is sent, with no session parameter; the server chooses the
            // event-wide polls from the command name alone.
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<PollSummaryModel>>("GetUserPollListForEntireEvent", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Moderator counterpart of GetUserPollListForSession. The query keys are the same and only
        /// the command name differs.
        /// </summary>
        public static ApiCommandResult<List<PollSummaryModel>> GetModeratorPollListForSession(int selectedSessionId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("selectedSessionId", selectedSessionId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<PollSummaryModel>>("GetModeratorPollListForSession", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one poll as a registrant sees it, keyed by the selected event and the poll id.
        /// </summary>
        public static ApiCommandResult<PollDetailModel> GetPollDetailForRegistrant(int pollId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<PollDetailModel>("GetPollDetailForRegistrant", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one poll in the moderator's form. The result type is ModeratorPollDetailModel, not
        /// PollDetailModel.
        /// </summary>
        public static ApiCommandResult<ModeratorPollDetailModel> GetPollDetailForModerator(int pollId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<ModeratorPollDetailModel>("GetPollDetailForModerator", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets response counts for one poll of the selected event. Data is null when the HTTP
        /// status is not a success.
        /// </summary>
        public static ApiCommandResult<GuidePollResponsesCountsModel> GetPollResponsesCounts(int pollId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<GuidePollResponsesCountsModel>("GetPollResponsesCounts", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Q&A Commands

        /// <summary>
        /// Gets the question list for a session of the selected event, using the stored
        /// credentials.
        /// </summary>
        public static ApiCommandResult<QuestionsForSessionModel> GetQuestionList(int sessionId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                   new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<QuestionsForSessionModel>("GetQuestionList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Opens or closes Q&amp;A for a session in the selected event.
        /// </summary>
        public static ApiCommandResult<bool> SetQAndAStatusForSession(int sessionId, bool isOpen)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("isOpen", isOpen.ToString()),
                };
                return ExecuteApiCall<bool>("SetQAndAStatusForSession", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }


        /// <summary>
        /// Checks to see if the specified attendee can ask a question for the specified session
        /// </summary>
        /// <param name="sessionId">Session ID to check</param>
        /// <param name="registrationId">Registration Id to check</param>
        /// <returns>True if the attendee can ask a question, false if the attendee can not ask a question. Null for an error.</returns>
        public static ApiCommandResult<CanAttendeeAskQuestionResultCode> CanAttendeeAskQuestionForSession(int sessionId, int registrationId)
        {
            // Asks whether a registration may ask a question in a session. The answer is a result
            // code enum rather than the bool described above.
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationId", registrationId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };

                // UnknownError is the Data a caller sees when the HTTP status is not a success, so
                // it cannot be confused with a real answer from the server.
                return ExecuteApiCall<CanAttendeeAskQuestionResultCode>("CanAttendeeAskQuestionForSession", CanAttendeeAskQuestionResultCode.UnknownError, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Submits a question to a moderator
        /// </summary>
        /// <param name="sessionId">Session Id</param>
        /// <param name="registrationId">Registration Id of the attendee asking the question</param>
        /// <param name="question">Text of the question</param>
        /// <returns>True if the question was successfully submitted, false if it wasn't. Null for an error.</returns>
        public static ApiCommandResult<bool> SubmitQuestion(int sessionId, int registrationId, string question)
        {
            // Submits a question. The question text travels in the query string, not the body.
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("registrationId", registrationId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("question", question),
                };
                return ExecuteApiCall<bool>("SubmitQuestion", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Changes a question's status. The new status is sent as the enum member's name.
        /// </summary>
        public static ApiCommandResult<bool> UpdateQuestionStatus(int sessionId, int questionId, QuestionsForSessionsHelper.QuestionStatus newStatus)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("questionId", questionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("newStatus", newStatus.ToString()),
                };
                return ExecuteApiCall<bool>("UpdateQuestionStatus", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region MyEvents Commands 

        /// <summary>
        /// Lists the signed-in user's events. No event id is needed, so this can run before any
        /// event is selected.
        /// </summary>
        public static ApiCommandResult<List<MyEventListItemModel>> GetMyEventListItems()
        {
            try
            {
                // A signed-out user gets null before any credentials are serialized.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                // Only the credentials body is sent, with no query string.
                return ExecuteApiCall<List<MyEventListItemModel>>("GetMyEventListItems", null, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Messages/Conversation Commands 

        /// <summary>
        /// Gets a list of conversations for the user for the currently selected event. 
        ///
        /// If lastMessageId is null, then we will return all conversations. 
        /// If lastMessageId is specified, then we will only return conversations that have messages more recent than the specified message id.
        /// </summary>
        /// <param name="lastMessageId">The most recent update the user has processed</param>
        /// <returns>A list of conversationsfor the user for the currently selected event</returns>
        public static ApiCommandResult<List<UserConversationSummaryModel>> GetConversationsForUser(int? lastMessageId)
        {
            // The event id is always sent. lastMessageId is added only when it has a value.
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                     new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                // For example, a lastMessageId of 57 makes the query
                // "?eventId=12&lastMessageId=57". Null leaves just "?eventId=12".
                if (lastMessageId.HasValue)
                {
                    queryStringParams.Add(new KeyValuePair<string, string>("lastMessageId", lastMessageId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                }

                return ExecuteApiCall<List<UserConversationSummaryModel>>("GetConversationsForUser", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets a list of messages for a specific conversation for the currently selected event. 
        ///
        /// If lastMessageId is null, then we will return all messages. 
        /// If lastMessageId is specified, then we will only return messages more recent than the specified message id.
        /// </summary>
        /// <param name="recipientEmail">Email of user to get messages from.</param>
        /// <param name="lastMessageId">The most recent update the user has processed. </param>
        /// <returns>List of messages between this user and the recipient. Return null for an error.</returns>
        public static ApiCommandResult<EventMessagesForConversationModel> GetMessagesForConversation(string recipientEmail, int? lastMessageId)
        {
            try
            {
                // A null or empty recipient returns null before the selected event is read.
                if (string.IsNullOrEmpty(recipientEmail))
                {
                    return null;
                }
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                   new KeyValuePair<string, string>("recipientEmail", recipientEmail.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                // As in GetConversationsForUser, omitting lastMessageId asks for the whole
                // conversation rather than only newer messages.
                if (lastMessageId.HasValue)
                {
                    queryStringParams.Add(new KeyValuePair<string, string>("lastMessageId", lastMessageId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                }

                return ExecuteApiCall<EventMessagesForConversationModel>("GetMessagesForConversation", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Lists notifications for the signed-in registrant in the selected event.
        /// </summary>
        public static ApiCommandResult<List<NotificationModel>> GetNotificationListForRegistrant()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<NotificationModel>>("GetNotificationListForRegistrant", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Various Commands 

        /// <summary>
        /// Returns the number of unread conversation, number of unread messages within unread conversations, and number of unread notifications to a user for
        /// a selected event. Either property could be null to reflect an error that retrieving that count.
        /// </summary>
        /// <param name="eventId">The event id</param>
        public static ApiCommandResult<EventUnreadCountsModel> GetEventUnreadCounts(int eventId)
        {
            // Takes the event id as an argument, so counts can be fetched for an event other than
            // the selected one.
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                // The model's own fields may be null per the summary above. A null
                // ApiCommandResult, by contrast, means the whole call failed.
                return ExecuteApiCall<EventUnreadCountsModel>("GetEventUnreadCounts", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets the sessions a moderator may manage polls for in the given event. The event id
        /// comes from the argument, not from SelectedEventHelper.
        /// </summary>
        public static ApiCommandResult<PollSessionSelectionModel> GetAllowedSessionsForModerator(int eventId)
        {
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<PollSessionSelectionModel>("GetAllowedSessionsForModerator", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// User counterpart of GetAllowedSessionsForModerator, with the same parameters and result
        /// type.
        /// </summary>
        public static ApiCommandResult<PollSessionSelectionModel> GetAllowedSessionsForUser(int eventId)
        {
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<PollSessionSelectionModel>("GetAllowedSessionsForUser", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Event Feedback - Survey Commands 

        /// <summary>
        /// Lists the surveys of the selected event for the signed-in user.
        /// </summary>
        public static ApiCommandResult<List<EventSurveyListItemModel>> GetEventSurveyList()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<List<EventSurveyListItemModel>>("GetEventSurveyList", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one survey of the selected event with its form definition.
        /// </summary>
        public static ApiCommandResult<EventSurveyDetailModel> GetEventSurveyDetail(int surveyId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("surveyId", surveyId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<EventSurveyDetailModel>("GetEventSurveyDetail", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Submits a filled survey form. The form collection, survey id, event id and credentials
        /// all go in the JSON body.
        /// </summary>
        public static ApiCommandResult<bool> SubmitEventSurveyResponse(int surveyId, ObservableCollection<MobileFormElements> surveyForm)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                // The form is serialized by Json.NET as it stands at this moment, so later edits
                // to the collection are not sent.
                var eventSurveyResponseModel = new EventSurveyResponseModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, selectedEventId, surveyId, surveyForm);
                var jsonPostData = JsonConvert.SerializeObject(eventSurveyResponseModel);
                // The body is the only input. No query parameters are added.
                return ExecuteApiCall<bool>("SubmitEventSurveyResponse", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }


        #endregion


        #region Meeting Commands 
        /// <summary>
        /// Lists the user's meetings for the given event id, which may differ from the selected
        /// event.
        /// </summary>
        public static ApiCommandResult<List<MeetingModel>> GetMyMeetingListForEvent(int eventId)
        {
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", eventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<List<MeetingModel>>("GetMyMeetingListForEvent", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one meeting in the selected event.
        /// </summary>
        public static ApiCommandResult<MeetingModel> GetMeeting(int meetingId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString()),
                    new KeyValuePair<string, string>("meetingId", meetingId.ToString())
                };
                return ExecuteApiCall<MeetingModel>("GetMeeting", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Event Photo Methods 

        /// <summary>
        /// Lists photos of the selected event. The event id here also uses current-culture
        /// formatting.
        /// </summary>
        public static ApiCommandResult<List<EventPhotoModel>> GetEventPhotos()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString())
                };
                return ExecuteApiCall<List<EventPhotoModel>>("GetEventPhotos", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region General Event Methods

        /// <summary>
        /// Lists the selected event's registration options. These are the ids SendNotification
        /// takes as selectedRegistrationOptions.
        /// </summary>
        public static ApiCommandResult<List<RegistrationOptionModel>> GetEventRegistrationOptions()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString())
                };
                return ExecuteApiCall<List<RegistrationOptionModel>>("GetEventRegistrationOptions", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets the games and prizes scores for the selected event.
        /// </summary>
        public static ApiCommandResult<GamesAndPrizesListModel> GetGameScores()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString())
                };
                return ExecuteApiCall<GamesAndPrizesListModel>("GetGameScores", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Note Commands 

        /// <summary>
        /// Checks the signed-in user into a session. The code is optional and is sent as null in
        /// the body when omitted.
        /// </summary>
        public static ApiCommandResult<bool> SelfCheckInForSession(int sessionId, string checkInCode = null)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var sessionSelfCheckInModel = new SessionSelfCheckInModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, selectedEventId, sessionId, checkInCode);
                var jsonPostData = JsonConvert.SerializeObject(sessionSelfCheckInModel);
                return ExecuteApiCall<bool>("SelfCheckInForSession", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Mirror of SelfCheckInForSession for checking out, using SessionSelfCheckOutModel.
        /// </summary>
        public static ApiCommandResult<bool> SelfCheckOutForSession(int sessionId, string checkOutCode = null)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var sessionSelfCheckOutModel = new SessionSelfCheckOutModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, selectedEventId, sessionId, checkOutCode);
                var jsonPostData = JsonConvert.SerializeObject(sessionSelfCheckOutModel);
                return ExecuteApiCall<bool>("SelfCheckOutForSession", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Records a poll answer. The answer text goes in the query string next to the event and
        /// poll ids.
        /// </summary>
        public static ApiCommandResult<bool> SubmitPollResponse(int pollId, string pollResponse)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
               
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollResponse", pollResponse)
                };
                return ExecuteApiCall<bool>("SubmitPollResponse", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
                
            }
        }

        /// <summary>
        /// Gets the note summary for the selected event. There is no event guard here, unlike the
        /// per-item note calls below.
        /// </summary>
        public static ApiCommandResult<NotesSummaryModel> GetNotesSummary()
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<NotesSummaryModel>("GetNotesSummary", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Lists the user's notes for one session, returning null early when no event is selected.
        /// </summary>
        public static ApiCommandResult<List<SessionNote>> GetNotesForSession(int sessionId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<SessionNote>>("GetNotesForSession", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Lists the user's notes for one speaker, with the same selected-event guard.
        /// </summary>
        public static ApiCommandResult<List<SpeakerNote>> GetNotesForSpeaker(int speakerId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("speakerId", speakerId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<List<SpeakerNote>>("GetNotesForSpeaker", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets a list of notes associated with a specific exhibitor.
        /// </summary>
        /// <param name="exhibitorId">The unique id of the eventExhibitor.</param>
        /// <returns>null for error. an empty list for no notes, and a list of notes for the currently used for the specific exhibitor.</returns>
        public static ApiCommandResult<List<ExhibitorNote>> GetNotesForExhibitor(int exhibitorId)
        {
            try
            {
                // A missing EventInfo gives a null int?, so the method returns null rather than
                // the empty list the summary reserves for "no notes".
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }

                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);
                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<List<ExhibitorNote>>("GetNotesForExhibitor", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one session note by id within the selected event.
        /// </summary>
        public static ApiCommandResult<SessionNote> GetSessionNote(int sessionNoteId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionNoteId", sessionNoteId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<SessionNote>("GetSessionNote", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one speaker note by id within the selected event.
        /// </summary>
        public static ApiCommandResult<SpeakerNote> GetSpeakerNote(int speakerNoteId)
        {
            try
            {

                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("speakerNoteId", speakerNoteId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<SpeakerNote>("GetSpeakerNote", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Gets one exhibitor note by id within the selected event.
        /// </summary>
        public static ApiCommandResult<ExhibitorNote> GetExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);
                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                     new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorNoteId", exhibitorNoteId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<ExhibitorNote>("GetExhibitorNote", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Updates a session private note for the signed-in user
        /// </summary>
        /// <param name="sessionNoteId">Id of the note to update.</param>
        /// <param name="sessionId">EventSessionId of the session the note refers to.</param>
        /// <param name="note">The note</param>
        /// <returns>True for success. False for some error. Null for major failure.</returns>
        public static ApiCommandResult<bool> UpdateSessionNote(int sessionNoteId, int sessionId, string note)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // The lifted comparison is evaluated only when HasValue is true, so a selected
                // event with id 0 or below also returns null. For example, EventId -1 stops here
                // with no request.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                // The note id, event id, session id and text are all placed in the body. No query
                // string is sent.
                var updateSessionNoteModel =
                    new UpdateSessionNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                    {
                        SessionNoteId = sessionNoteId,
                        EventId = selectedEventId.Value,
                        SessionId = sessionId,
                        Note = note
                    };

                var jsonPostData = JsonConvert.SerializeObject(updateSessionNoteModel);

                return ExecuteApiCall<bool>("UpdateSessionNote", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }


        /// <summary>
        /// Adds a new session private note for the signed-in user
        /// </summary>
        /// <param name="sessionId">EventSessionId of the session the note refers to.</param>
        /// <param name="note">The note</param>
        /// <returns>True for success. False for some error. Null for major failure.</returns>
        public static ApiCommandResult<bool> SaveSessionNote(int sessionId, string note)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // Same guard as UpdateSessionNote: a missing event or an id of 0 or below returns
                // null.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                // No note id is set, since this creates a note. The server picks the new id, and
                // only a bool comes back.
                var saveSessionNoteModel = new SaveSessionNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = selectedEventId.Value,
                    SessionId = sessionId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(saveSessionNoteModel);

                return ExecuteApiCall<bool>("SaveSessionNote", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Deletes a session note. The note id goes in the query string, with the credentials in
        /// the body.
        /// </summary>
        public static ApiCommandResult<bool> DeleteSessionNote(int sessionNoteId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // A non-positive event id returns null here, before any credentials are
                // serialized.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionNoteId", sessionNoteId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<bool>("DeleteSessionNote", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Deletes a speaker note, with the same guard and query shape as DeleteSessionNote.
        /// </summary>
        public static ApiCommandResult<bool> DeleteSpeakerNote(int speakerNoteId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("speakerNoteId", speakerNoteId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };

                return ExecuteApiCall<bool>("DeleteSpeakerNote", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Deletes an exhibitor note, with the same guard and query shape as DeleteSessionNote.
        /// </summary>
        public static ApiCommandResult<bool> DeleteExhibitorNote(int exhibitorNoteId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("exhibitorNoteId", exhibitorNoteId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };
                return ExecuteApiCall<bool>("DeleteExhibitorNote", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Updates a speaker private note for the signed-in user
        /// </summary>
        /// <param name="speakerNoteId">Id of the note to update.</param>
        /// <param name="speakerId">EventSpeakerId of the speaker the note refers to.</param>
        /// <param name="note">The note</param>
        /// <returns>True for success. False for some error. Null for major failure.</returns>
        public static ApiCommandResult<bool> UpdateSpeakerNote(int speakerNoteId, int speakerId, string note)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // A missing event or an event id of 0 or below returns null without contacting the
                // server.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                // As with UpdateSessionNote, every field travels in the JSON body.
                var updateSpeakerNoteModel = new UpdateSpeakerNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    SpeakerNoteId = speakerNoteId,
                    EventId = selectedEventId.Value,
                    SpeakerId = speakerId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(updateSpeakerNoteModel);

                return ExecuteApiCall<bool>("UpdateSpeakerNote", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Adds a new speaker private note for the signed-in user
        /// </summary>
        /// <param name="speakerId">EventSpeakerId of the speaker the note refers to.</param>
        /// <param name="note">The note</param>
        /// <returns>True for success. False for some error. Null for major failure.</returns>
        public static ApiCommandResult<bool> SaveSpeakerNote(int speakerId, string note)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // Same positive-event-id guard as the other note writers.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                // No speaker note id is set, so the server treats this as a new note.
                var saveSpeakerNoteModel = new SaveSpeakerNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = selectedEventId.Value,
                    SpeakerId = speakerId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(saveSpeakerNoteModel);

                return ExecuteApiCall<bool>("SaveSpeakerNote", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Updates an exhibitor private note for the signed-in user
        /// </summary>
        /// <param name="exhibitorNoteId">Id of the note to update.</param>
        /// <param name="exhibitorId">EventExhibitorId of the exhibitor the note refers to.</param>
        /// <param name="note">The note</param>
        /// <returns>True for success. False for some error. Null for major failure.</returns>
        public static ApiCommandResult<bool> UpdateExhibitorNote(int exhibitorNoteId, int exhibitorId, string note)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // Same positive-event-id guard as the other note writers.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                // Carries the existing note id together with the exhibitor id, the event id and
                // the new text.
                var updateExhibitorNoteModel = new UpdateExhibitorNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    ExhibitorNoteId = exhibitorNoteId,
                    EventId = selectedEventId.Value,
                    ExhibitorId = exhibitorId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(updateExhibitorNoteModel);

                return ExecuteApiCall<bool>("UpdateExhibitorNote", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Adds a new exhibitor private note for the signed-in user
        /// </summary>
        /// <param name="exhibitorId">EventExhibitorId of the exhibitor the note refers to.</param>
        /// <param name="note">The note</param>
        /// <returns>True for success. False for some error. Null for major failure.</returns>
        public static ApiCommandResult<bool> SaveExhibitorNote(int exhibitorId, string note)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                // Same positive-event-id guard as the other note writers.
                if (!selectedEventId.HasValue || selectedEventId <= 0)
                {
                    return null;
                }
                // No exhibitor note id is set, matching SaveSessionNote and SaveSpeakerNote.
                var saveExhibitorNoteModel = new SaveExhibitorNoteModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = selectedEventId.Value,
                    ExhibitorId = exhibitorId,
                    Note = note
                };

                var jsonPostData = JsonConvert.SerializeObject(saveExhibitorNoteModel);

                return ExecuteApiCall<bool>("SaveExhibitorNote", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region Poll Moderator Commands


        /// <summary>
        /// Adds a poll for an event. 
        /// </summary>
        /// <param name="question">The question the user will see</param>
        /// <param name="questionType">Single selection, multiple selection, or free form text</param>
        /// <param name="answerOptions">Predefined answers. Each answer is its own string. Multiple selects can have up to 4 answers. Single selects can have up to 6 answers.</param>
        /// <param name="defaultAnswer">If free form text, the default text the user sees.</param>
        /// <returns>Null for some error. The unique if for the poll for success.</returns>
        public static ApiCommandResult<int?> AddPoll(int sessionId, string question, QuestionType questionType, List<string> answerOptions, bool includeOtherOption, string defaultAnswer)
        {
            // There is no event guard: EventInfo is dereferenced in the initializer, so a missing
            // event ends in the catch. The answer list is sent as given, with no check of the
            // counts named in the summary.
            try
            {
                var addPollModel = new AddPollModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId=SelectedEventHelper.Instance.EventInfo.EventId,
                    SessionId = sessionId,
                    Question = question,
                    QuestionType = questionType,
                    AnswerOptions = answerOptions,
                    IncludeOtherOption = includeOtherOption,
                    DefaultAnswer = defaultAnswer
                };
                var jsonPostData = JsonConvert.SerializeObject(addPollModel);

                // On success, Data carries the id returned by the server. On a non-success status
                // it stays null.
                return ExecuteApiCall<int?>("AddPoll", null, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Updates and existing polls information
        /// </summary>
        /// <param name="pollId">The unique id of the poll</param>
        /// <param name="question">The question the user will see</param>
        /// <param name="questionType">Single selection, multiple selection, or free form text</param>
        /// <param name="answerOptions">Predefined answers. Each answer is its own string. Multiple selects can have up to 4 answers. Single selects can have up to 6 answers.</param>
        /// <param name="defaultAnswer">If free form text, the default text the user sees.</param>
        /// <returns>True for success and false for an error. Null for some communications or other error.</returns>
        public static ApiCommandResult<bool> UpdatePoll(int sessionId, int pollId, string question, QuestionType questionType, List<string> answerOptions, bool includeOtherOption, string defaultAnswer)
        {
            // The variable is named addPollModel, but it holds an UpdatePollModel. It differs from
            // AddPoll only by carrying PollId.
            try
            {
                var addPollModel = new UpdatePollModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo.EventId,
                    SessionId = sessionId,
                    PollId = pollId,
                    Question = question,
                    QuestionType = questionType,
                    AnswerOptions = answerOptions,
                    IncludeOtherOption = includeOtherOption,
                    DefaultAnswer = defaultAnswer
                };
                var jsonPostData = JsonConvert.SerializeObject(addPollModel);

                return ExecuteApiCall<bool>("UpdatePoll", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Marks a poll as deleted so it will no longer be visible in the poll list
        /// </summary>
        /// <param name="pollId">The unique id of the poll</param>
        /// <returns>True for success and false for an error. Null for some communications or other error.</returns>
        public static ApiCommandResult<bool> DeletePoll(int sessionId, int pollId)
        {
            // Sends the event, session and poll ids in the body. There is no query string.
            try
            {
                var deletePollModel = new DeletePollModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    EventId = SelectedEventHelper.Instance.EventInfo.EventId,
                    SessionId = sessionId,
                    PollId = pollId
                };
                var jsonPostData = JsonConvert.SerializeObject(deletePollModel);

                return ExecuteApiCall<bool>("DeletePoll", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion

        #region AzureNotifications Commands 
        /// <summary>
        /// This is the one public method that returns a Task and awaits ExecuteApiCall instead of
        /// blocking on Result, so callers must await it.
        /// </summary>
        public static async Task<ApiCommandResult<bool>> UpdateAzureNotificationsTags()
        {
            try
            {
                // A signed-out user gets a completed task whose result is null.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);
                // Exceptions thrown while awaiting still land in the catch below, because the
                // await is inside the try.
                return await ExecuteApiCall<bool>("UpdateAzureNotificationsTags", false, jsonPostData);
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Event Rating with Stars 

        /// <summary>
        /// Saves an exhibitor rating. It needs both a signed-in user and a selected event, and each
        /// check returns null on its own.
        /// </summary>
        public static ApiCommandResult<bool> SaveExhibitorRating(int exhibitorId, int rating)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var selectedEventId = SelectedEventHelper.Instance.EventInfo?.EventId;
                if (!selectedEventId.HasValue)
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("exhibitorId", exhibitorId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rating", rating.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("eventId", selectedEventId.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("SaveExhibitorRating", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Saves a session rating. Only sign-in is checked; a missing EventInfo is handled by the
        /// catch.
        /// </summary>
        public static ApiCommandResult<bool> SaveSessionRating(int sessionId, int rating)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;

                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("sessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rating", rating.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("SaveSessionRating", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Saves a speaker rating, with the same checks as SaveSessionRating. The query keys are in
        /// a different order, which does not affect their meaning.
        /// </summary>
        public static ApiCommandResult<bool> SaveSpeakerRating(int speakerId, int rating)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;

                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("speakerId", speakerId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rating", rating.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("SaveSpeakerRating", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Saves a rating for the selected event as a whole.
        /// </summary>
        public static ApiCommandResult<bool> SaveEventRating(int rating)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;

                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("EventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("Rating", rating.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("SaveEventRating", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        #endregion


        #region Updating Attendee 
        /// <summary>
        /// Uploads a new profile image for the signed-in user. The image bytes go in the body with
        /// the credentials, and the server's string reply is returned as Data.
        /// </summary>
        public static ApiCommandResult<string> UpdateProfileImage(byte[] profileImage)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var profileImageModel = new ProfileImageModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, profileImage);
                var jsonPostData = JsonConvert.SerializeObject(profileImageModel);
                // Data defaults to null for the string result, so a non-success status returns
                // ConnectionError with no string.
                return ExecuteApiCall<string>("UpdateProfileImage", null, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sends an edited attendee model for the signed-in user, wrapped with the stored
        /// credentials.
        /// </summary>
        public static ApiCommandResult<bool> UpdateAttendee(AttendeeModel attendeeModel)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var updateAttendeeModel = new UpdateAttendeeModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password, attendeeModel);

                var jsonPostData = JsonConvert.SerializeObject(updateAttendeeModel);

                return ExecuteApiCall<bool>("UpdateAttendee", false, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Mark Read Native Only 
        /// <summary>
        /// Marks one notification as read in the selected event for a signed-in user.
        /// </summary>
        public static ApiCommandResult<bool> MarkSelectedNotificationAsReadForUser(int notificationId)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;

                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("NotificationId", notificationId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("EventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("MarkSelectedNotificationAsReadForUser", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region UpdateFavorite Commands 
        /// <summary>
        /// Sets or clears an exhibitor favourite. No event id is sent, only the exhibitor id and
        /// the flag.
        /// </summary>
        public static ApiCommandResult<bool> UpdateFavoriteExhibitor(int exhibitorId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("ExhibitorId", exhibitorId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("IsFavorite", isFavorite.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("UpdateFavoriteExhibitor", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sets or clears a session favourite, using the same pattern and key casing as
        /// UpdateFavoriteExhibitor.
        /// </summary>
        public static ApiCommandResult<bool> UpdateFavoriteSession(int sessionId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("SessionId", sessionId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("IsFavorite", isFavorite.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("UpdateFavoriteSession", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sets or clears a speaker favourite, using the same pattern as the other favourite calls.
        /// </summary>
        public static ApiCommandResult<bool> UpdateFavoriteSpeaker(int speakerId, bool isFavorite)
        {
            try
            {
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    return null;
                }

                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("SpeakerId", speakerId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("IsFavorite", isFavorite.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<bool>("UpdateFavoriteSpeaker", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region User Poll Commands 
        /// <summary>
        /// Posts a poll and returns a nullable result code. Null Data comes back both for a
        /// non-success status and when the server sends no code.
        /// </summary>
        public static ApiCommandResult<PostPollResultCode?> PostPollWithResultCode(int pollId)
        {
            try
            {
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);

                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", SelectedEventHelper.Instance.EventInfo.EventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("pollId", pollId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                };
                return ExecuteApiCall<PostPollResultCode?>("PostPollWithResultCode", null, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;

            }
        }
        #endregion


        #region Meeting Commands
        /// <summary>
        /// Creates a meeting from the given model. The model is sent inside the credentials
        /// wrapper, and no event id is added by this method.
        /// </summary>
        public static ApiCommandResult<int?> AddMeeting(MeetingModel meetingToAdd)
        {
            try
            {
                var meetingInfo = new MeetingInfoWithCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    MeetingInfo = meetingToAdd
                };

                var jsonPostData = JsonConvert.SerializeObject(meetingInfo);

                // The new meeting's id, as returned by the server, is Data. It stays null on a
                // non-success status.
                return ExecuteApiCall<int?>("AddMeeting", null, jsonPostData).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sends the edited meeting in the body. The notification flag goes separately in the query
        /// string as "True" or "False".
        /// </summary>
        public static ApiCommandResult<bool> UpdateMeeting(MeetingModel meetingToUpdate, bool sendUpdateNotifications)
        {
            try
            {
                var meetingInfo = new MeetingInfoWithCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password)
                {
                    MeetingInfo = meetingToUpdate
                };

                var jsonPostData = JsonConvert.SerializeObject(meetingInfo);
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("sendUpdateNotifications", sendUpdateNotifications.ToString())
                };


                return ExecuteApiCall<bool>("UpdateMeeting", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Deletes a meeting of the selected event by id.
        /// </summary>
        public static ApiCommandResult<bool> DeleteMeeting(int meetingId)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("meetingId", meetingId.ToString(System.Globalization.CultureInfo.InvariantCulture))
                };


                return ExecuteApiCall<bool>("DeleteMeeting", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }

        /// <summary>
        /// Sets the user's status on a meeting. The status is sent as the enum member's name.
        /// </summary>
        public static ApiCommandResult<bool> SetMeetingUserStatus(int meetingId, MeetingUserStatuses meetingUserStatus)
        {
            try
            {
                var selectedEventId = SelectedEventHelper.Instance.EventInfo.EventId;
                var guideCredentials = new GuideCredentialsModel(SettingsHelper.Instance.Email, SettingsHelper.Instance.Password);

                var jsonPostData = JsonConvert.SerializeObject(guideCredentials);
                var queryStringParams = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventId", selectedEventId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("meetingId", meetingId.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("status", meetingUserStatus.ToString())
                };


                return ExecuteApiCall<bool>("SetMeetingUserStatus", false, jsonPostData, queryStringParams).Result;
            }
            catch (Exception e)
            {
                e.LogException();
                return null;
            }
        }
        #endregion

        #region Private Static Functions 


        //We will execute all API calls in this helper so it's vary easy to track all our usage of ApiCalls at once. 
        private static async Task<ApiCommandResult<T>> ExecuteApiCall<T>(string command, T defaultValue, string jsonPostData, List<KeyValuePair<string, string>> queryStringParams = null)
        {
            // Data is seeded with the caller's default so the early-exit paths return a typed
            // value the caller chose. On success, this object is discarded in favour of the
            // deserialized reply.
            ApiCommandResult<T> commandResult = new ApiCommandResult<T> { Data = defaultValue };
            // An empty command returns ConnectionError without building a client or sending
            // anything.
            if (string.IsNullOrEmpty(command))
            {
                commandResult.ResultCode = ResultCodes.ConnectionError;
                return commandResult;
            }
            try
            {
                // A new client is created and disposed for each call, so no headers or settings
                // carry over between commands.
                using (var httpClient = new HttpClient())
                {
                    // BaseAddress is set from UriBase on every call, so the environment variable
                    // is read here each time.
                    httpClient.BaseAddress = new Uri(UriBase);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // A request that runs past 60 seconds makes HttpClient throw. The outer catch
                    // then logs it and returns null instead of ConnectionError.
                    httpClient.Timeout = TimeSpan.FromSeconds(60);

                    // The command name is the relative path, and the parameters are appended to it
                    // in list order.
                    var queryString = command;
                    if (queryStringParams != null)
                    {
                        for (int i = 0; i < queryStringParams.Count; i++)
                        {
                            // The first pair gets "?" and each later pair "&". For example,
                            // [("eventId","12"),("pollId","3")] gives
                            // "GetPollResponsesCounts?eventId=12&pollId=3".
                            var prependString = i == 0 ? "?" : "&";
                            KeyValuePair<string, string> keyValuePair = queryStringParams[i];
                            // Both key and value are escaped, and null becomes empty. For example,
                            // ("question", null) adds "question=", and "a b" becomes "a%20b".
                            queryString += prependString + Uri.EscapeDataString(keyValuePair.Key ?? string.Empty) + "=" + Uri.EscapeDataString(keyValuePair.Value ?? string.Empty);
                        }
                    }
                    // Encoding.Unicode sends the JSON as UTF-16 bytes. A null jsonPostData posts
                    // with no content at all.
                    var postData = jsonPostData == null ? null : new StringContent(jsonPostData, Encoding.Unicode, "application/json");


                    // Every command is sent as a POST, including the Get ones.
                    // ConfigureAwait(false) lets the rest run on a pool thread, so callers
                    // blocking on Result do not wait on their own synchronization context.
                    var apiResult = await httpClient.PostAsync(queryString, postData).ConfigureAwait(false);
                    // A non-success status returns ConnectionError with the default
                    // Data, and the reply body is not read.
                    if (!apiResult.IsSuccessStatusCode)
                    {
                        commandResult.ResultCode = ResultCodes.ConnectionError;
                        return commandResult;
                    }
                    // The body is read by blocking on the read task inside this async method.
                    var jsonReply = apiResult.Content.ReadAsStringAsync().Result;
                    // The server's JSON must have the ApiCommandResult<T> shape. The result code
                    // and data come entirely from it, with no fallback to defaultValue.
                    var apiCommandResult = JsonConvert.DeserializeObject<ApiCommandResult<T>>(jsonReply);

                    // The deserialized object is returned unchanged, so whatever ResultCode the
                    // server set is what callers see.
                    return apiCommandResult;
                }
            }
            catch (Exception e)
            {
                e.LogException();
                // Any exception from building the URI, sending, reading or deserializing ends
                // here. The caller gets null, not a result carrying ConnectionError.
                return null;//Something has went very wrong
            }
        }
        #endregion
    }
}
