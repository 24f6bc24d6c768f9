/*
 * Data shapes for categories: a wrapper around the whole set, and per-category name, code
 * identifier, language and nested error and non-error code lists.
 */
using System.Collections.Generic;

namespace App1.Models
{
    public class Categories
    {
        public IEnumerable<Category> AllCategories { get; set; }
    }

    public class Category    {
        public string _id { get; set; }
        public string __v { get; set; }
        public string Name { get; set; }
        public string IdForCode { get; set; }
        public IEnumerable<ErrorCode> ErrorCodes { get; set; }
        public IEnumerable<NotErrorCode> NotErrorCodes { get; set; }
        public string Language { get; set; }
    }
}
