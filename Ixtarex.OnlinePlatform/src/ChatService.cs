/*
 * Subscribes the current session to a chat channel or room and wraps the server's reply in a
 * ChatRoom. Both methods build a request through ChatApi and send it with Session.JsonRequest.
 * They pass the response date and JSON object to ChatRoom along with the channel type, name and
 * language. Request failures are logged and turned into a null result instead of an exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Logs;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    public class ChatService : Service
    {
        public async Task<ChatRoom> SubscribeToChannel(string channel, string language, string reconnectKey = null, CancellationToken ct = default(CancellationToken))
        {
            ChatRoom chatRoom = null;

            using (var request = ChatApi.SubscribeToChannel(Session, channel, language, reconnectKey))
            {
                JsonResponse response;
                JObject chatRoomData;
                // Only the send and the cast sit in the try, so an exception thrown by the
                // ChatRoom constructor below is not caught here and reaches the caller.
                try
                {
                    response = await Session.JsonRequest(request, ct);
                    // The as-cast yields null when the reply is not a JSON object, and that null
                    // is passed to ChatRoom unchanged.
                    chatRoomData = response.Token as JObject;
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("{0}.{1}(room:{2}, language:{3}, reconnectKey:{4}", "ChatService", "SubscribeToChannel", channel,
                        language, reconnectKey), "" + "ChatService", ex: ex);
                    // The catch takes every exception type, so a cancellation through ct also ends
                    // here and callers get null rather than a cancelled task.
                    return null;
                }

                chatRoom = new ChatRoom(Session, response.Date, chatRoomData, ChannelType.Channel, channel, language);
            }

            return chatRoom;
        }

        public async Task<ChatRoom> SubscribeToRoom(string room, string language, string reconnectKey = null, CancellationToken ct = default(CancellationToken))
        {
            ChatRoom chatRoom = null;

            using (var request = ChatApi.SubscribeToRoom(Session, room, language, reconnectKey))
            {
                JsonResponse response;
                JObject chatRoomData;
                try
                {
                    response = await Session.JsonRequest(request, ct);
                    chatRoomData = response.Token as JObject;
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("{0}.{1}(room:{2}, language:{3}, reconnectKey:{4}", "ChatService", "SubscribeToRoom", room,
                        language, reconnectKey), "" + "ChatService", ex: ex);
                    return null;
                }

                chatRoom = new ChatRoom(Session, response.Date, chatRoomData, ChannelType.Room, room, language);
            }

            return chatRoom;
        }
    }
}
