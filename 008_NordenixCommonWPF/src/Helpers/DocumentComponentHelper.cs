using System.Collections.Generic;
using System.Linq;
using Nordenix.Common.WPF.ViewModels.Base;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.WPF.Helpers
{
    /// <summary>
    /// Static helper class to manage DocumentComponent instances.
    /// </summary>
    public static class DocumentComponentHelper
    {
        /// <summary>
        /// This is a process-wide list with no locking, so every add, remove and read must stay on
        /// one thread. Duplicates are allowed.
        /// </summary>
        private static List<IDockingComponent> OpenedDocuments = new List<IDockingComponent>();

        /// <summary>
        /// Gets the list of opened Zalbezo DockingComponent documents.
        /// </summary>
        /// <returns>A read-only list of opened documents.</returns>
        public static IReadOnlyList<IDockingComponent> GetOpenedDocuments()
        {
            // AsReadOnly wraps the live list rather than a snapshot. Later adds and removes show
            // through the returned view.
            return OpenedDocuments.AsReadOnly();
        }

        /// <summary>
        /// Gets the opened documents that are IDocumentComponent instances.
        /// </summary>
        public static List<IDocumentComponent> GetOpenedIDocumentComponentDocuments()
        {
            var list = new List<IDocumentComponent>();
            foreach (var document in OpenedDocuments)
            {
                try
                {
                    // Entries that do not implement IDocumentComponent throw InvalidCastException
                    // and are skipped. Null entries cast without error and are added as null.
                    list.Add((IDocumentComponent)document);
                }
                catch (System.Exception)
                {
                    continue;
                }
            }

            return list;
        }

        /// <summary>
        /// Adds a DocumentComponent to the list of opened documents.
        /// </summary>
        /// <param name="component">The DocumentComponent to add.</param>
        public static void AddOpenedDocument(IDockingComponent component)
        {
            OpenedDocuments.Add(component);
        }

        /// <summary>
        /// Removes a DocumentComponent from the list of opened documents.
        /// </summary>
        /// <param name="component">The DocumentComponent to remove.</param>
        public static void RemoveOpenedDocument(IDockingComponent component)
        {
            // Only the first matching entry is removed. A component added twice leaves one entry
            // behind.
            OpenedDocuments.Remove(component);
        }
    }
}
