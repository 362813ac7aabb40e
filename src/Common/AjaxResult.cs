namespace PelleVia.Common
{
    /// <summary>
    /// A uniform reply for browser calls: a success flag, an optional message and an optional
    /// payload.
    /// </summary>
    public class AjaxResult
    {
        public AjaxResult()
        {
        }

        public AjaxResult(bool status)
        {
            Initialize(status, null, null);
        }

        public AjaxResult(bool status, string message)
        {
            Initialize(status, message, null);
        }

        /// <summary>
        /// Message and payload may be null; the parameterless constructor leaves Status false.
        /// </summary>
        public AjaxResult(bool status, string message, dynamic json)
        {
            Initialize(status, message, json);
        }

        public bool Status { get; set; }
        public string Message { get; set; }
        public object Json { get; set; }

        private void Initialize(bool status, string message, object json)
        {
            Status = status;
            Message = message;
            Json = json;
        }
    }
}
