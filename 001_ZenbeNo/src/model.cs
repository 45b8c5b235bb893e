/*
 * Shapes of the posted JSON: a template name with a data string, and the row types that the data
 * string holds as a JSON list.
 */
using System;

namespace ZenbeNo
{
    public class model
    {
        public string template { get; set; }
        public string data { get; set; }
    }
    public class OrderRow
    {
        public string name { get; set; }
        public string quantity { get; set; }
        public Double amount { get; set; }
        public string servicetype { get; set; }
    }
    public class Slider
    {
        public string fileName { get; set; }
    }
}
