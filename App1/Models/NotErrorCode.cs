/*
 * Shape of a non-error entry: the category it belongs to as a string, its symptoms and a language.
 */
using System.Collections.Generic;

namespace App1.Models
{
    public class NotErrorCode    {
        public string _id { get; set; }
        public string __v { get; set; }
        public string Category { get; set; }
        public IEnumerable<Symptom> Symptoms { get; set; }
        public string Language { get; set; }
    }
}
