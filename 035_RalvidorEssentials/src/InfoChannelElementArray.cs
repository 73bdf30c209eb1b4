namespace Ralvidor.Essentials
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Info-channel elements of one kind, decoded from a packed data array; a changed element is written back into it
    /// at its arrange index.
    /// </summary>
    public class InfoChannelElementArray<T> : IEnumerable<T> where T : InfoChannelElement
    {
        protected readonly List<T> elementList = new List<T>();
        /// <summary>Arrange index of each element, in element order.</summary>
        protected readonly int[] aindex;
        private readonly uint[] outdata;

        public InfoChannelElementArray(uint[] outdata = null, int OutDataLength = 0)
        {
            this.outdata = outdata;
            for (int i = 0; outdata != null && i < OutDataLength && i < outdata.Length; i++)
            {
                if (new InfoChannelElement().Decode((int)outdata[i]) is T el)
                {
                    el.ArrangeIndex = i;
                    elementList.Add(el);
                }
            }
            aindex = elementList.Select(el => el.ArrangeIndex).ToArray();
        }

        protected int GetElementIndex(int ArrangeIndex)
        {
            return Array.IndexOf(aindex, ArrangeIndex);
        }

        /// <summary>The element of this UID, or null.</summary>
        public T GetElement(UID uid)
        {
            return elementList.FirstOrDefault(el => el.LogicalUID == uid);
        }

        protected void UpdateOutData(T el)
        {
            if (outdata != null && el.ArrangeIndex >= 0 && el.ArrangeIndex < outdata.Length)
                outdata[el.ArrangeIndex] = el.GetData();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return elementList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
