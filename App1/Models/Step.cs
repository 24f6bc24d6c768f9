using System;
using System.Collections.Generic;

namespace App1.Models
{
    /// <summary>
    /// One step in a procedure. Substeps holds further Step objects, so a single step can nest
    /// steps to any depth.
    /// </summary>
    public class Step    {
        public string _id { get; set; }
        public string __v { get; set; }
        public string Description { get; set; }
        public string Action { get; set; }
        public IEnumerable<Step> Substeps { get; set; }
        public string Language { get; set; }
        public string Target { get; set; }
    }
}
