/*
 * Represents a string-valued input element that offers a list of key/value items and keeps a
 * second map from each item key to a detail text. Assigning Items rebuilds that map with an empty
 * detail for every key, so details must be added through AddItemDetail after the items are set.
 * Keys not in the current items are refused. ItemsDetails exposes the map as a list of pairs and
 * can also replace it wholesale, and each change raises property-changed notifications for the
 * properties it affects.
 */
using System.Collections.Generic;
using System.Linq;
using STS_3RW.Helpers;

namespace Ralranor.Engine
{
    public class ListInputElement : InputElement<string>
    {
        private List<KeyValuePair<string, string>> items;
        private Dictionary<string, string> itemsDetail;

        public bool IsMultiSelect { get; set; }

        public bool ShowLabel { get; set; }

        /// <summary>
        /// Gets or sets the text being displayed for the positive confirmation.
        /// </summary>
        public string OkText { get; set; }

        /// <summary>
        /// Gets or sets the text being displayed for negative confirmation.
        /// </summary>
        public string CancelText { get; set; }

        /// <summary>
        /// Labels are shown by default, and both confirmation texts are looked up from localized
        /// resources when the element is created.
        /// </summary>
        public ListInputElement()
        {
            ShowLabel = true;

            OkText = LocalizationHelper.GetString("OKButton_Description");
            CancelText = LocalizationHelper.GetString("CancelButton_Description");
            itemsDetail = new Dictionary<string, string>();
        }

        public List<KeyValuePair<string, string>> Items
        {
            get => items;

            set
            {
                // An equal sequence of pairs, compared in order, leaves the items and their
                // details untouched; any other assignment, including null, discards every existing
                // detail.
                if (value != null && items != null && value.SequenceEqual(items))
                {
                    return;
                }

                items = value;
                itemsDetail.Clear();
                if (items != null)
                {
                    items.ForEach(item =>
                    {
                        try
                        {
                            // Assigning through the indexer means a repeated key yields a single
                            // detail entry instead of an exception.
                            itemsDetail[item.Key] = "";
                        }
                        catch (System.Exception)
                        {
                            throw;
                        }
                        
                    });
                    //Notify
                    OnPropertyChanged(nameof(ItemsDetails));
                }
                OnPropertyChanged(nameof(Items));
            }
        }

        public bool AddItemDetail(string key, string detail)
        {
            // Returns false for a key absent from the current items, for example before Items is
            // set or after it is set to null.
            if (itemsDetail.ContainsKey(key))
            {
                itemsDetail[key] = detail;
                OnPropertyChanged(nameof(ItemsDetails));
                return true;
            }
            else
            {
                return false;
            }
        }

        public IList<KeyValuePair<string, string>> ItemsDetails
        {
            get => ItemsDetailsList();

            set
            {
                if (value != null && itemsDetail != null && value.SequenceEqual(itemsDetail.ToList()))
                {
                    return;
                }

                // ToDictionary throws on duplicate keys, so a list that repeats a key is rejected.
                itemsDetail = value.ToDictionary(keyItem=>keyItem.Key, valueItem => valueItem.Value);
                OnPropertyChanged(nameof(ItemsDetails));
            }
        }


        public IList<KeyValuePair<string, string>> ItemsDetailsList()
        {
            return itemsDetail.ToList();
        }
    }
}
