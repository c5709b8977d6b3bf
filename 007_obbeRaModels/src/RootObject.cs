namespace obbeRa.Models
{
    /// <summary>
    /// Request body the server reads: the message under "msg".
    /// </summary>
    public class RootObject<T> : DTO.ApiMessage<T>
    {
        public RootObject(T msg) : base(msg)
        {
        }
    }
}
