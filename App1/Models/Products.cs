/*
 * Product list wrapper; being an ObservableCollection, it raises change notifications whenever
 * items are added or removed.
 */
using System.Collections.ObjectModel;

namespace App1.Models
{
    public class Products
    {
        public ObservableCollection<Product> AllProducts { get; set; }
    }

    public class Product   {
        public string Language { get; set; }
        public string name { get; set; }
        public bool active { get; set; }
    }
}
