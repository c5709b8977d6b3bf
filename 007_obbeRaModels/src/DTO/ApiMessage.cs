using System;

namespace obbeRa.Models.DTO
{
    /// <summary>
    /// Request body the server reads: the message under "msg".
    /// </summary>
    public class ApiMessage<T>
    {
        public ApiMessage(T msg)
        {
            this.msg = msg;
        }

        public T msg { get; set; }
    }

    public class JsonTransform<T> : ApiMessage<T>
    {
        public JsonTransform(T msg) : base(msg)
        {
        }
    }

    public class MessageEnvelope<T> : ApiMessage<T>
    {
        public MessageEnvelope(T msg) : base(msg)
        {
        }
    }
}
