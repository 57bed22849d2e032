/*
 * Carries the details of one API call to event handlers: the client, account and login user, when
 * the call began, its UseTime, the action, the request content and result text, and an optional
 * related transaction id.
 */
using System;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    public class ApiCalledEventArgs : EventArgs
    {
        public string ClientId { get; }

        public string AccountNumber { get; }

        public string K3LoginUser { get; }

        public DateTime BeginTime { get; }

        public int UseTime { get; }

        public K3CloudAction K3CloudAction { get; }

        public string Content { get; }

        public string Result { get; }

        public long? RelateTranId { get; }

        /// <summary>
        /// Content and Result default to empty strings and RelateTranId to null; every property is
        /// get-only and is set only by this constructor.
        /// </summary>
        public ApiCalledEventArgs(string clientId, string accountNumber, string k3LoginUser, DateTime beginTime,
            int useTime, K3CloudAction k3CloudAction, string content = "", string result = "", long? relateTranId = null)
        {
            AccountNumber = accountNumber;
            K3LoginUser = k3LoginUser;
            BeginTime = beginTime;
            UseTime = useTime;
            K3CloudAction = k3CloudAction;
            Content = content;
            Result = result;
            RelateTranId = relateTranId;
            ClientId = clientId;
        }
    }
}
