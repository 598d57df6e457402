using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace Sonority.UPnP
{
    public sealed class ContentDirectory : UPnPServiceBase
    {
        #region Browse

        /// <summary>
        /// Return the contents of a Content Directory container.
        /// </summary>
        /// <param name="objectID">ID of the container to browse.</param>
        /// <param name="browseFlag">Metadata to return.</param>
        /// <param name="filter">Comma delimited string of fields to include in the result.</param>
        /// <param name="sortCriteria">Sorting of the items.</param>
        /// <returns>Containers followed by items of each returned page.</returns>
        private IEnumerable<XPathNavigator> Browse(
            string objectID,
            BrowseFlag browseFlag,
            string filter,
            uint startingIndex,
            uint requestedCount,
            string sortCriteria)
        {
            object[] args = new object[] { objectID, browseFlag.ToString(), filter, 0u, 1024u, sortCriteria };
            // Seeding TotalMatches with uint.MaxValue makes the loop run at least once before the
            // real total is known.
            object[] results = new object[] { string.Empty, 0u, uint.MaxValue, 0u };
            uint index = 0; while (index < ((uint)results[2])) {
                args.SetValue(index, 3);
                // On the first pass this asks for Math.Min(1024, uint.MaxValue - 0), which is
                // 1024. Later passes use the total and the count returned by the previous page.
                args.SetValue(Math.Min((uint)args[4], (uint)results[2]-(uint)results[1]), 4);

                // The response replaces results, so its TotalMatches and NumberReturned drive the
                // loop condition and the next request.
                results = this._service.InvokeAction("Browse", args);
                string result = Convert.ToString(results.GetValue(0));
                uint numberReturned = Convert.ToUInt32(results.GetValue(1));
                uint totalMatches = Convert.ToUInt32(results.GetValue(2));
                uint updateID = Convert.ToUInt32(results.GetValue(3));

                XPathDocument document = new XPathDocument(new System.IO.StringReader(result));
                XPathNavigator navigator = document.CreateNavigator();
                // Within each page, all containers are yielded before any items, whatever order
                // the result XML lists them in.
                foreach (XPathNavigator container in navigator.Select(XPath.Expressions.ContainerElements))
                {
                    yield return container;
                }

                foreach (XPathNavigator item in navigator.Select(XPath.Expressions.ItemsElements))
                {
                    yield return item;
                }

                // Each step advances by the number the speaker actually returned, not by the
                // number requested.
                index = index + ((uint)results[1]);
            }
        }

        #endregion Browse
    }
}
