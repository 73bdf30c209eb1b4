/*
 * A dialog that lists the first category's locales in a combo box. For the chosen locale, it fills
 * a checked list with each category's map type id for that locale, decoded as UTF-8, sorted and
 * without duplicates. Callers pass categories through SetForm, show the dialog, then read
 * getCheckedItems and GetComboBoxText.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;


namespace Arction.Wpf.ChartingMVVM.Maps
{
    partial class Windows_SourceURLs_Edit : Form
    {
        [NonSerialized]
        private Encoding m_encoding = Encoding.UTF8;

        List<TileLayer.HERECategory> m_categories;

        public Windows_SourceURLs_Edit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The locale index is found in the first category only and used for every category, so
        /// each category's m_byMapTypeIds needs an entry at that index.
        /// </summary>
        internal void SetForm(List<TileLayer.HERECategory> categories)
        {
            this.m_categories = categories;

            // fill the combo box
            if (0 < categories.Count)
            {
                List<string> names = new List<string>();
                names.AddRange(categories[0].m_strLocales);
                int count = names.Count;
                object[] items = new object[count];
                for (int z = 0; z < count; z++)
                {
                    items[z] = names[z];
                }
                cbCategories.Items.AddRange(items);
                cbCategories.SelectedIndex = 0;
            }

            // Setting index 0 above already raises SelectedIndexChanged through the designer's
            // handler, so the list is filled twice. The handler clears it first, so no entries
            // repeat. With no categories the call does nothing.
            cbCategories_SelectedIndexChanged(null, null);
        }

        internal List<string> getCheckedItems()
        {
            List<string> checkedItems = new List<string>();
            foreach (int index in checkedListBoxLocalString.CheckedIndices)
            {
                checkedItems.Add(checkedListBoxLocalString.Items[index].ToString());
            }

            return checkedItems;
        }

        private void cbCategories_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (null != this.m_categories && 0 < this.m_categories.Count)
            {
                int strCount = this.m_categories.Count;
                List<string> results = new List<string>(strCount);
                string item = this.cbCategories.SelectedItem.ToString();
                int index = -1;
                for (int i = 0; i < m_categories[0].m_strLocales.Count; i++)
                {
                    if (m_categories[0].m_strLocales[i] == item)
                    {
                        index = i;
                        break;
                    }
                }

                if (index < 0)
                    return;

                for (int i = 0; i < strCount; i++)
                {
                    results.Add(m_encoding.GetString((m_categories[i].m_byMapTypeIds[index])));
                }

                // Sorting puts equal strings next to each other, which the removal loop needs; for
                // example a, a, b becomes a, b, with strCount tracking the shrinking length.
                results.Sort();
                //Delete duplicated Local string we selected because we combine data 
                for (int i = 0; i < strCount - 1; i++)
                {
                    int j = i + 1;
                    string pre = results[i];
                    while ((j < strCount) && (pre == results[j]))
                    {
                        results.RemoveAt(j);
                        strCount--;
                    }
                }
                checkedListBoxLocalString.Items.Clear();
                checkedListBoxLocalString.Items.AddRange(results.ToArray());
                return;
            }
        }

        internal string GetComboBoxText()
        {
            // Needs a selected item; with an empty combo box SelectedItem is null.
            return cbCategories.SelectedItem.ToString();
        }
    }
}
