/*
 * Holds the reply of the user-existence check, deserialized from JSON. Both enums start at 1, so a
 * property left unset holds 0, which names no member.
 */
using System;

namespace PrintClient
{
    [Serializable]
    public class UserExistedResult
    {
        public enum ResultStatus
        {
            UserExisted=1,
            UserNotExisted=2,
            LoginNameExisted=3
        }

        public enum ServiceStatus
        {
            Success=1,
            Fail=2
        }


        public ServiceStatus Status { get; set; }
        public ResultStatus Result { get; set; }
        public int UserId { get; set; }
        public string Message { get; set; }

        public UserExistedResult() { }
    }
}
