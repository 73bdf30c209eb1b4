/*
 * Holds an enabled flag, an owner string, two string lists and a list of byte arrays, and raises
 * change notifications through its base class whenever a setter gets a value different from the
 * current one. The copy constructor gives the new instance its own lists and its own copy of every
 * byte array, so later edits to the copy's lists or arrays leave the source untouched.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    internal class DrawDataData : NotifyPropertyChanges, IDrawDataData, INotifyPropertyChanged
    {
        bool m_bEnabled = false;
        string m_owner = null;

        List<string> m_countryNames;
        List<string> m_itemNames;
        List<Byte[]> m_itemXys;

        /// <summary>
        /// Plain field with no notification; only the copy constructor carries it across.
        /// </summary>
        internal int UsqexTmpIndex = 0;

        public DrawDataData()
        {
            UsqexItemNames = new List<string>();
            UsqexCountryNames = new List<string>();
            UsqexItemXys = new List<byte[]>();
        }

        public DrawDataData(DrawDataData ch)
        {
            UsqexTmpIndex = ch.UsqexTmpIndex;
            UsqexEnabled = ch.UsqexEnabled;
            UsqexItemNames = new List<string>(ch.UsqexItemNames);
            UsqexOwner = ch.UsqexOwner;
            UsqexCountryNames = new List<string>(ch.UsqexCountryNames);

            // A null source list gives the copy an empty list instead of null; a source holding 3
            // arrays gives a list with capacity 3 filled with 3 fresh arrays.
            int n = (ch.UsqexItemXys != null) ? ch.UsqexItemXys.Count : 0;
            m_itemXys = new List<byte[]>(n);
            for (int i = 0; i < n; i++)
            {
                // A new array of the same length is allocated and then filled by CopyTo, so
                // writing into either array later does not affect the other.
                m_itemXys.Add(new byte[ch.m_itemXys[i].Length]);
                ch.m_itemXys[i].CopyTo(m_itemXys[i], 0);
            }
        }

        public bool UsqexEnabled
        {
            get { return m_bEnabled; }

            set
            {
                // Assigning the current value returns early, so no notification is raised.
                if (value == m_bEnabled)
                {
                    return;
                }

                m_bEnabled = value;

                NotifyPropertyChanged(ArLang.relyo(47013));
            }
        }

        public string UsqexOwner
        {
            get { return m_owner; }

            set
            {
                if (value == m_owner)
                {
                    return;
                }

                m_owner = value;

                NotifyPropertyChanged(ArLang.relyo(47020));
            }
        }

        public List<string> UsqexCountryNames
        {
            get
            {
                return this.m_countryNames;
            }
            
            set
            {
                if (value == this.m_countryNames)
                {
                    return;
                }

                this.m_countryNames = value;
                // Comparison is by list reference, so adding to or editing the same list in place
                // raises nothing; only assigning a different list (or null) notifies, with an
                // empty property name.
                NotifyPropertyChanged("");
            }
        }

        public List<string> UsqexItemNames
        {
            get
            {
                return this.m_itemNames;
            }

            set
            {
                if (value == this.m_itemNames)
                {
                    return;
                }

                this.m_itemNames = value;
                NotifyPropertyChanged("");
            }
        }

        public List<Byte[]> UsqexItemXys
        {
            get
            {
                return this.m_itemXys;
            }

            set
            {
                if (value == this.m_itemXys)
                {
                    return;
                }

                this.m_itemXys = value;
                NotifyPropertyChanged("");
            }
        }
        
    }

}
