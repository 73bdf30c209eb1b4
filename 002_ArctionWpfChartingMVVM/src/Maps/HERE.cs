/*
 * Downloads a map version XML document over HTTP for the tile layer's layer type and parses its
 * categories, metadatas and tileInfo sections into lists. It then picks the categories whose zoom
 * range covers the layer's cached level and whose metadata bounds overlap its cached view.
 * GetValidMetaDataList drives this: it downloads again when the URL changes, after twelve hours or
 * when no data is held, calls ParseMailboxData when a parsed list is empty, then calls
 * CalculateValidMetadatas. The result stays cached until ResetCachedMetadata clears it.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Collections.Generic;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Reads layer type, API key, cached zoom level and cached view extent from the TileLayer given
    /// to the constructor, which is the only place the field is set.
    /// </summary>
    class HERE
    {
        private TileLayer m_tileLayer = default;
        /// <summary>
        /// Raw bytes of the last download; null until the first one, and a null value forces a
        /// download.
        /// </summary>
        private byte[] m_mailboxData = default;

        //Cache data
        private List<HERECategory> m_categories = new List<HERECategory>(50);
        private List<HEREMetadata> m_metaDatas = new List<HEREMetadata>(50);
        private List<HERETileInfo> m_tileInfos = new List<HERETileInfo>(50);
        /// <summary>
        /// Result of the last calculation; GetValidMetaDataList returns a non-empty list as is,
        /// with no download or filtering.
        /// </summary>
        private List<HERECategory> m_CachedValidMetadata = new List<HERECategory>();
        /// <summary>
        /// View extent recorded by the last calculation and compared exactly by isSameCache; before
        /// any calculation it spans -180 to 180 and -90 to 90.
        /// </summary>
        private double m_dValidMetadataRangeMinLon = -180;
        private double m_dValidMetadataRangeMinLat = -90;
        private double m_dValidMetadataRangeMaxLon = 180;
        private double m_dValidMetadataRangeMaxLat = 90;
        private string m_strMailboxURL = "";
        /// <summary>
        /// Starts at construction time, so the first download is forced by the empty URL and null
        /// data rather than by age.
        /// </summary>
        private System.DateTime m_mailBoxLastUpdateTime = System.DateTime.Now;

        public HERE(TileLayer tileLayer)
        {
            m_tileLayer = tileLayer;
        }

        /// <summary>
        /// True only when all four edges equal the recorded extent exactly, with no tolerance;
        /// right and top are compared with the left plus width and bottom plus height stored by
        /// CalculateValidMetadatas.
        /// </summary>
        public bool isSameCache(double left, double bottom, double right, double top)
        {
            return (left == m_dValidMetadataRangeMinLon &&
                        bottom == m_dValidMetadataRangeMinLat &&
                        right == m_dValidMetadataRangeMaxLon &&
                        top == m_dValidMetadataRangeMaxLat);
        }

        /// <summary>
        /// The next GetValidMetaDataList call then filters again against the layer's current level
        /// and view, without downloading unless another refresh condition holds.
        /// </summary>
        public void ResetCachedMetadata()
        {
            m_CachedValidMetadata.Clear();
        }

        /// <summary>
        /// The returned list is the cache field itself, so a caller that changes it changes the
        /// cache.
        /// </summary>
        public List<HERECategory> GetValidMetaDataList()
        {
            if (0 < this.m_CachedValidMetadata.Count)
            {
                return m_CachedValidMetadata;
            }

            string url = null;

            // Only Normal and Satellite layers have a URL; other types get the cached list, which
            // is empty at this point.
            if (m_tileLayer.m_layerType == TileLayer.LayerType.Normal)
                url = string.Format("https://maps.base.maps.api.here.com/maptiler/maptile/newest/normal.day/mapversion?apiKey={0}", m_tileLayer.m_strHEREApiKey);
            else if (m_tileLayer.m_layerType == TileLayer.LayerType.Satellite)
                url = string.Format("https://maps.aerial.maps.api.here.com/maptiler/maptile/newest/satellite.day/mapversion?apiKey={0}", m_tileLayer.m_strHEREApiKey);
            else
                return m_CachedValidMetadata;

            // Every 12 hours check the mailbox - here + satellite
            TimeSpan timeDifference = new TimeSpan(DateTime.Now.Ticks - m_mailBoxLastUpdateTime.Ticks);
            if (this.m_strMailboxURL != url || 12 < timeDifference.TotalHours || null == this.m_mailboxData)
            {
                m_mailBoxLastUpdateTime = System.DateTime.Now;
                this.m_strMailboxURL = url;
                // DownloadData throws on a failed request; the time stamp and URL above are then
                // already set and the lists below are not cleared.
                using (var client = new WebClient())
                    m_mailboxData = client.DownloadData(url);
                this.m_metaDatas.Clear();
                this.m_CachedValidMetadata.Clear();
                this.m_tileInfos.Clear();
                this.m_categories.Clear();
            }
            // Parsing appends to the lists, so it runs only when a list is empty, as after the
            // clearing above.
            if (m_metaDatas.Count <= 0 || 0 >= this.m_tileInfos.Count || 0 >= m_categories.Count)
                this.ParseMailboxData();

            // The cache is empty here because a non-empty one returned at the top; an empty result
            // makes the next call filter again.
            this.m_CachedValidMetadata.AddRange(this.CalculateValidMetadatas());
            return this.m_CachedValidMetadata;
        }

        /// <summary>
        /// Reads in one forward pass: categories, then metadatas, then tileInfo. Each
        /// ReadToFollowing continues from where the previous section stopped, so the sections must
        /// appear in that order. Missing elements or attributes leave fields at their defaults.
        /// </summary>
        private void ParseMailboxData()
        {
            if (null == this.m_mailboxData)
                return;
            using (var byteStream = new MemoryStream(this.m_mailboxData))
            {
                XmlReaderSettings tileInfoReaderSettings = new XmlReaderSettings();
                tileInfoReaderSettings.CloseInput = true;
                tileInfoReaderSettings.IgnoreComments = true;
                tileInfoReaderSettings.IgnoreWhitespace = true;
                using (var reader = XmlReader.Create(byteStream, tileInfoReaderSettings))
                {
                    reader.Read();
                    if (reader.ReadToFollowing("categories"))
                    {
                        using (XmlReader categoriesReader = reader.ReadSubtree())
                        {
                            bool found;
                            found = categoriesReader.ReadToDescendant("category");
                            while (found)
                            {
                                HERECategory category = new HERECategory();
                                if (categoriesReader.MoveToAttribute("id"))
                                {
                                    category.Id = categoriesReader.ReadContentAsString();
                                }
                                // Steps from the id attribute back to the element and then into
                                // its first child.
                                categoriesReader.MoveToElement();
                                categoriesReader.Read();

                                // Children are checked in the fixed order locale, mapTypeId,
                                // mapType, because each ReadElementContentAsString moves to the
                                // next sibling; a child out of this order is not read.
                                if (categoriesReader.NodeType == XmlNodeType.Element && categoriesReader.LocalName == "locale")
                                {
                                    category.Locale = categoriesReader.ReadElementContentAsString();
                                }
                                if (categoriesReader.NodeType == XmlNodeType.Element && categoriesReader.LocalName == "mapTypeId")
                                {
                                    category.MapTypeId = categoriesReader.ReadElementContentAsString();
                                }
                                if (categoriesReader.NodeType == XmlNodeType.Element && categoriesReader.LocalName == "mapType")
                                {
                                    category.maptype = categoriesReader.ReadElementContentAsString();
                                }
                                this.m_categories.Add(category);

                                found = categoriesReader.ReadToNextSibling("category");
                            }
                        }
                    }
                    if (reader.ReadToFollowing("metadatas"))
                    {
                        using (XmlReader metadataReader = reader.ReadSubtree())
                        {
                            bool found;
                            found = metadataReader.ReadToDescendant("metadata");
                            while (found)
                            {
                                HEREMetadata metaData = new HEREMetadata();
                                // Starts empty, so a metadata element with no bounds is kept but
                                // overlaps nothing.
                                metaData.Bounds = new List<Arction.RenderingDefinitions.RectangleRD>();
                                if (metadataReader.MoveToAttribute("id"))
                                {
                                    metaData.Id = metadataReader.ReadContentAsString();
                                }
                                metadataReader.MoveToElement();
                                metadataReader.Read();

                                // Each bounds element becomes a rectangle with its origin at left
                                // and bottom; for example left 10, bottom 20, right 30 and top 50
                                // give X 10, Y 20, width 20 and height 30.
                                while (metadataReader.NodeType == XmlNodeType.Element && metadataReader.LocalName == "bounds")
                                {
                                    float left = 0f;
                                    float top = 0f;
                                    float right = 0f;
                                    float bottom = 0f;
                                    if (metadataReader.MoveToAttribute("left"))
                                    {
                                        left = metadataReader.ReadContentAsFloat();
                                    }
                                    if (metadataReader.MoveToAttribute("top"))
                                    {
                                        top = metadataReader.ReadContentAsFloat();
                                    }
                                    if (metadataReader.MoveToAttribute("right"))
                                    {
                                        right = metadataReader.ReadContentAsFloat();
                                    }
                                    if (metadataReader.MoveToAttribute("bottom"))
                                    {
                                        bottom = metadataReader.ReadContentAsFloat();
                                    }

                                    // The height is top minus bottom, so it is positive only when
                                    // top is greater than bottom in the source data.
                                    metaData.Bounds.Add(new RectangleRD(left, bottom, right - left, top - bottom));

                                    // Leaves the attributes and steps past the element, so the
                                    // loop ends at the first sibling that is not bounds.
                                    metadataReader.MoveToElement();
                                    metadataReader.Read();
                                }

                                this.m_metaDatas.Add(metaData);
                                found = metadataReader.ReadToNextSibling("metadata");
                            }
                        }
                    }
                    // The first tileInfo element holds nested tileInfo elements; the loop below
                    // walks them until one has the id compared inside it.
                    if (reader.ReadToFollowing("tileInfo"))
                    {
                        using (XmlReader tileInfoReader = reader.ReadSubtree())
                        {
                            bool found;
                            found = tileInfoReader.ReadToDescendant("tileInfo");
                            while (found)
                            {
                                // An element without an id is skipped.
                                if (tileInfoReader.MoveToAttribute("id"))
                                {
                                    if ("ono" != tileInfoReader.ReadContentAsString())
                                        found = tileInfoReader.ReadToNextSibling("tileInfo");
                                    else
                                        found = false;
                                }
                                else
                                    found = tileInfoReader.ReadToNextSibling("tileInfo");
                            }
                            tileInfoReader.MoveToElement();
                            bool found2 = tileInfoReader.ReadToDescendant("minmaxs");
                            while (found2)
                            {
                                // Each minmaxs element gives a zoom range from its min and max
                                // attributes, a metadata id from its metadata attribute and a
                                // category id from its text content.
                                HERETileInfo tileInfo = new HERETileInfo();
                                if (tileInfoReader.MoveToAttribute("min"))
                                {
                                    tileInfo.Min = tileInfoReader.ReadContentAsFloat();
                                }
                                if (tileInfoReader.MoveToAttribute("max"))
                                {
                                    tileInfo.Max = tileInfoReader.ReadContentAsFloat();
                                }
                                if (tileInfoReader.MoveToAttribute("metadata"))
                                {
                                    tileInfo.Metadata = tileInfoReader.ReadContentAsString();
                                }
                                found2 = tileInfoReader.MoveToElement();
                                if (tileInfoReader.NodeType == XmlNodeType.Element)
                                {
                                    tileInfo.CategoryId = tileInfoReader.ReadElementContentAsString();
                                }
                                this.m_tileInfos.Add(tileInfo);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Works in two steps. It first takes one metadata id per distinct category whose zoom
        /// range holds the cached level, then drops ids whose metadata is missing or lies outside
        /// the cached view. The surviving category ids are mapped back to category objects.
        /// newMetadataIds and newCategoryIds are parallel lists, so each removal is made in both.
        /// </summary>
        private List<HERECategory> CalculateValidMetadatas()
        {
            // Filter metadatas which are in display range based on tileInfo.

            List<string> newMetadataIds = new List<string>(this.m_metaDatas.Count);
            List<string> newCategoryIds = new List<string>(this.m_categories.Count);
            int level = m_tileLayer.m_uiCachedLevel;
            for (int x = 0; x < this.m_tileInfos.Count; x++)
            {
                if (this.m_tileInfos[x].Min <= level && level <= this.m_tileInfos[x].Max)
                {
                    // Only the first matching tile info per category counts. At level 5, the
                    // entries (0 to 10, A, m1), (3 to 8, A, m2) and (6 to 9, B, m3) give only A
                    // with m1, since B's range starts at 6.
                    if (!newCategoryIds.Contains(this.m_tileInfos[x].CategoryId))
                    {
                        newMetadataIds.Add(this.m_tileInfos[x].Metadata);
                        newCategoryIds.Add(this.m_tileInfos[x].CategoryId);
                    }
                }
            }

            // Step2
            double viewLeft = (float)m_tileLayer.m_dCachedViewLeft;
            double viewBottom = (float)m_tileLayer.m_dCachedViewBottom;
            double viewWidth = m_tileLayer.m_dCachedViewWidth;
            double viewHeight = m_tileLayer.m_dCachedViewHeight;

            // The extent is recorded before filtering, and it is stored even when no category
            // survives.
            this.m_dValidMetadataRangeMinLon = m_tileLayer.m_dCachedViewLeft;
            this.m_dValidMetadataRangeMinLat = m_tileLayer.m_dCachedViewBottom;
            this.m_dValidMetadataRangeMaxLon = m_dValidMetadataRangeMinLon + m_tileLayer.m_dCachedViewWidth;
            this.m_dValidMetadataRangeMaxLat = m_dValidMetadataRangeMinLat + m_tileLayer.m_dCachedViewHeight;

            // The view rectangle is built in float like the parsed bounds, so its edges are
            // rounded to float precision before the overlap test.
            float left = (float)viewLeft;
            float bottom = (float)viewBottom;
            float right = (float)(left + viewWidth);
            float top = (float)(bottom + viewHeight);
            RectangleRD viewBoundWithCenterPivot = new RectangleRD(left, bottom, right - left, top - bottom);

            for (int n = 0; n < newMetadataIds.Count; n++)
            {
                HEREMetadata metadata = GetMetaData(newMetadataIds[n]);
                // GetMetaData returns a new HEREMetadata when no id matches. An entry without an
                // Id is dropped, and the continue keeps the bounds loop off it.
                if (string.IsNullOrEmpty(metadata.Id))
                {
                    newMetadataIds.RemoveAt(n);
                    newCategoryIds.RemoveAt(n);
                    n--;
                    continue;
                }

                bool isInDisplayRange = false;
                foreach (var bound in metadata.Bounds)
                {
                    // Containment either way or an intersection counts as overlap, and one
                    // overlapping bound is enough.
                    if (viewBoundWithCenterPivot.Contains(bound) || bound.Contains(viewBoundWithCenterPivot) ||
                        bound.IntersectsWith(viewBoundWithCenterPivot))
                    {
                        isInDisplayRange = true;
                        break;
                    }
                }

                if (!isInDisplayRange)
                {
                    newMetadataIds.RemoveAt(n);
                    newCategoryIds.RemoveAt(n);
                    n--;
                }
            }
            // Result order follows newCategoryIds, and an id with no matching category adds
            // nothing.
            List<HERECategory> result = new List<HERECategory>(newCategoryIds.Count);
            if (0 < newCategoryIds.Count)
                for (int i = 0; i < newCategoryIds.Count; i++)
                {
                    foreach (var category in this.m_categories)
                    {
                        // Categories are matched on Id, and every category with an equal id is
                        // added.
                        if (category.Id == newCategoryIds[i])
                        {
                            result.Add(category);
                        }
                    }
                }
            return result;
        }

        /// <summary>
        /// Linear search for the first equal id, returning a fresh HEREMetadata rather than null
        /// when none matches.
        /// </summary>
        HEREMetadata GetMetaData(string metaDataId)
        {
            for (int i = 0; i < this.m_metaDatas.Count; i++)
            {
                if (this.m_metaDatas[i].Id == metaDataId)
                    return this.m_metaDatas[i];
            }
            return new HEREMetadata();
        }
    }
}
