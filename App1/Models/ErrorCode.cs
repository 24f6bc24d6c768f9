/*
 * Shape of one error code: a name, short and long details, a list of causes, ordered steps, a
 * language and a T9nCode value.
 */
using System.Collections.Generic;

namespace App1.Models
{
    public class ErrorCode    {
        public string _id { get; set; }
        public string __v { get; set; }
        public string Name { get; set; }
        public string DetailsShort { get; set; }
        public string DetailsLong { get; set; }
        public IEnumerable<Step> Steps { get; set; }
        public IEnumerable<string> Causes { get; set; }
        public string Language { get; set; }
        public string T9nCode { get; set; }
    }
}
