/*
 * Defines the toolbar trays as name/order pairs and turns them into context-menu rows, all
 * starting selected.
 */
using Nordenix.Common.WPF.Models.Dtos;
using System.Collections.Generic;

namespace Nordenix.Common.WPF.Consts
{
    public static class EEGToolbarTrayNames
    {
        /// <summary>
        /// Get all toolbar context menu dtos
        /// </summary>
        /// <returns></returns>
        public static List<ToolbarContextMenuDto> GetAll()
        {
            // Fixes the list order; each row's Order comes from the pair's Value, not from its
            // position here, so the two can differ.
            var allList = new List<KeyValuePair<string, int>>(){
                Recording, Filtering, Devices, Montage, Marker,ChartStyling, Analyze
            };
            var list = new List<ToolbarContextMenuDto>();
            foreach (var item in allList) {
                // Builds a new list of new dtos on each call, so callers may change IsSelected
                // without affecting later calls.
                list.Add(new ToolbarContextMenuDto() { IsSelected = true, Order = item.Value, Title = item.Key });
            }               
            return list;
        }

        /// <summary>
        /// Public static fields that are not readonly: reassigning one changes what GetAll builds
        /// afterwards.
        /// </summary>
        public static KeyValuePair<string, int> Recording = new KeyValuePair<string, int>("Recording", 1);
        public static KeyValuePair<string, int> Filtering = new KeyValuePair<string, int>("Filtering", 2);
        public static KeyValuePair<string, int> Devices = new KeyValuePair<string, int>("Devices", 3);
        public static KeyValuePair<string, int> Montage = new KeyValuePair<string, int>("Montage", 4);
        public static KeyValuePair<string, int> Marker = new KeyValuePair<string, int>("Marker", 5);
        public static KeyValuePair<string, int> ChartStyling = new KeyValuePair<string, int>("ChartStyling", 6);
        public static KeyValuePair<string, int> Analyze = new KeyValuePair<string, int>("Analyze", 6);
    }
}
