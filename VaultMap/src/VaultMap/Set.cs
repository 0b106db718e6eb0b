/*
 * Exposes the vault objects mapped to class T as an enumerable set. Each enumeration, lookup or
 * search calls ObjectHelper afresh and casts the results to T, so nothing is held between calls.
 */
using MFilesAPI;
using System;
using System.Collections.Generic;

namespace VaultMap
{
    public class MFilesSet<T> : IEnumerable<T>, System.Collections.IEnumerable where T : class
    {
        public IEnumerator<T> GetEnumerator()
        {
            // Runs on the first MoveNext of each enumeration; the whole list is fetched before
            // anything is yielded, and an element that is not T throws InvalidCastException.
            var result = Helpers.ObjectHelper.GetLatestObjectVersionsByClass(typeof(T))
                .ConvertAll(x => (T)x);

            foreach (var obj in result)
            {
                yield return obj;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public T GetByID(long id)
        {
            // An ID outside the Int32 range throws OverflowException; a result that is not T comes
            // back as null.
            return Helpers.ObjectHelper.GetLatestObjectVersion(Convert.ToInt32(id), typeof(T)) as T;
        }

        public IEnumerable<T> Search(SearchConditions searchConditions)
        {
            // When ObjectHelper.Search returns null, the null-conditional makes this return null,
            // not an empty sequence.
            return Helpers.ObjectHelper.Search(typeof(T), searchConditions)
                ?.ConvertAll(x => (T)x);
        }
    }
}
