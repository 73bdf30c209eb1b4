/*
 * Contract for a docking host that saves and resets its layout, builds views, navigates by path
 * and removes containers by type.
 */
using System;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface IDockingLayout
    {
        void SaveLayout();
        void InvalidateDocumentPages();
        void CreateViews();
        void Navigate(string navigatePath);
        void ResetLayout();
        void RemoveContainerFromType(Type type);
    }
}
