/*
 * Filters a list by case-insensitive substring search over named public properties. Search walks
 * the list and keeps items for which Equals finds at least one listed property whose text contains
 * the search text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace DrateNo.Utility.Search
{
    public class SearchUtility
    {
        /// <summary>
        /// A null source gives null, and no field names gives back the same source object
        /// unfiltered; otherwise a new list is built that keeps matches in source order.
        /// </summary>
        public IList Search(IList source, string searchText, params string[] searchField)
        {
            if (source == null)
                return null;
            if (searchField == null || searchField.Length == 0)
                return source;
            List<object> list = new List<object>();
            foreach (var o in source)
                if (Equals(o, searchText, searchField))
                    list.Add(o);
            return list;
        }

        /// <summary>
        /// Property names must match exactly, since Contains on the name array is case-sensitive.
        /// Each item must be non-null for GetType, and searchText must be non-null once a listed
        /// property holds a value.
        /// </summary>
        private bool Equals(object source, string searchText, params string[] searchField)
        {
            System.Type type = source.GetType();
            System.Reflection.PropertyInfo[] pis = type.GetProperties();
            foreach (System.Reflection.PropertyInfo pi in pis)
            {
                if (!searchField.Contains(pi.Name))
                    continue;
                object value = pi.GetValue(source, null);
                // Both sides are upper-cased, so "abc" matches a value of "xABCy"; an empty
                // searchText matches any item with a non-null listed property.
                if (value != null && value.ToString().ToUpper().Contains(searchText.ToUpper()))
                    return true;
            }
            return false;
        }
    }
}
