using System.Collections.Generic;

namespace App1.Models
{
    /// <summary>
    /// One symptom: a name and details, plus its possible causes and the steps that go with it, in
    /// one language.
    /// </summary>
    public class Symptom    {
        public string _id { get; set; }
        public string __v { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public IEnumerable<string> Causes { get; set; }
        public IEnumerable<Step> Steps { get; set; }
        public string Language { get; set; }
    }
}
