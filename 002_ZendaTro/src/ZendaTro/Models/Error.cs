/*
 * Two flat records for problem reports: Error, which the print layouts fill and pass to
 * Tools.sendError when a ticket fails, and log, which has the same fields except date and status.
 */
using System;

namespace ZendaTro.Models
{
    public class Error
    {
        public System.Int32 companyID { get; set; }
        public System.DateTime date { get; set; }
        public System.Int32 id { get; set; }
        /// <summary>
        /// Each print layout in print/order sets this to 1.
        /// </summary>
        public System.Int32 status { get; set; }
        public System.String description { get; set; }
        public System.String name { get; set; }
        public System.String url { get; set; }
        /// <summary>
        /// The print layouts put "WINPRINT" here and the failing method's path, such as
        /// "Order/mm58", in url.
        /// </summary>
        public System.String code { get; set; }
        public System.String parameter { get; set; }
    }

    public class log
    {
        public System.Int32 companyID { get; set; }
        public System.Int32 id { get; set; }
        public System.String description { get; set; }
        public System.String name { get; set; }
        public System.String url { get; set; }
        public System.String code { get; set; }
        public System.String parameter { get; set; }
    }
}
