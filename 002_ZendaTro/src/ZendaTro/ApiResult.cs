using System.Collections.Generic;

namespace ZendaTro
{
    /// <summary>
    /// Answer of every print and register call: valid lists what went wrong and is empty when the
    /// call succeeded; result carries what the call gives back.
    /// </summary>
    public class ApiResult
    {
        public List<Validation> valid { get; set; } = new List<Validation>();
        public object result { get; set; }
    }

    public class Validation
    {
        public string value { get; set; }
    }
}
