/*
 * An ordered list of playlist items for one region and playlist number, whose files live in the
 * directory FilesPath. Items come either from an XML file or string, where FromXml turns each
 * child node into a PlaylistItem, or from scanning FilesPath, where AddFileIfNotExists classifies
 * files by extension through Constants. Edits work on Items by index. ToFile and ToStringXml write
 * an Items root with one Item element per entry. FilesPath must be set before any method that
 * builds a path, since Path.Combine throws on null.
 */
using IxriTo.Enums;
using IxriTo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace IxriTo.XmlTypes
{
    [Serializable()]
    public class PlaylistData
    {
        public int Region { get; set; }
        public int Playlist { get; set; }
        public string FilesPath { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Playlist number 0 marks the repository.
        /// </summary>
        public bool IsRepository()
        {
            return (this.Playlist == 0);
        }

        public PlaylistData(int region, int playlist)
        {
            Region = region;
            Playlist = playlist;
            Items = new List<PlaylistItem>();
        }

        public List<PlaylistItem> Items { get; set; }

        /// <summary>
        /// Returns the FileName of the first item whose Title contains the text, compared
        /// case-sensitively. Items with no title are skipped, and no match returns an empty string.
        /// </summary>
        public string GetFileByItemTitle(string itemNameContains)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (!string.IsNullOrEmpty(Items[i].Title) && Items[i].Title.Contains(itemNameContains))
                    return Items[i].FileName;
            }

            return "";
        }

        public int ActiveItemsCount(bool onlyInteractiveAutoPlay)
        {
            int itemsCount = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                // IsNowActive always gets false as its second argument here. HasActiveItems below
                // uses the same test but stops at the first match.
                if (Items[i].IsNowActive(onlyInteractiveAutoPlay, false))
                    itemsCount++;
            }

            return itemsCount;
        }

        public bool HasActiveItems(bool onlyInteractiveAutoPlay)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].IsNowActive(onlyInteractiveAutoPlay, false))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Compares GuidId exactly and returns -1 when no item matches.
        /// </summary>
        public int ItemIndex(string guid)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].GuidId.Equals(guid))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Deletes only the file and leaves the item in Items. A missing file is ignored.
        /// </summary>
        public void DeleteFileFromDisk(string filename)
        {
            string fullFileName = Path.Combine(FilesPath, filename);
            if (File.Exists(fullFileName))
                File.Delete(fullFileName);
        }
        public string FileNameWithPath(int index)
        {
            return FileNameWithPath(Items[index].FileName);
        }

        public string FileNameWithPath(string fileName)
        {
            return Path.Combine(FilesPath, fileName); ;
        }

        public int FileNameQuantity(int index)
        {
            return FileNameQuantity(Items[index].FileName);
        }

        /// <summary>
        /// Counts the items that name the same file, compared case-sensitively, so a file listed by
        /// two items gives 2.
        /// </summary>
        public int FileNameQuantity(string filename)
        {
            int quantity = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (filename.Equals(Items[i].FileName))
                    quantity++;
            }
            return quantity;
        }

        public void Delete(int index)
        {
            PlaylistItem item = Items[index];
            {
                Items.RemoveAt(index);
            }

        }

        public void Delete(PlaylistItem item)
        {
            Items.Remove(item);
        }

        /// <summary>
        /// newIndex counts positions after the removal. With [A, B, C], Move(0, 2) removes A to
        /// leave [B, C], then inserts it at 2, giving [B, C, A].
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            PlaylistItem item = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
        }

        /// <summary>
        /// Returns true only when the text parses and FromXml completes. Null or empty text and any
        /// exception return false. If FromXml throws partway, Items has already been cleared and
        /// partly refilled.
        /// </summary>
        public bool FromString(string xlmstring)
        {
            if (!string.IsNullOrEmpty(xlmstring))
            {
                XmlDocument xmlDocument = new XmlDocument();
                try
                {
                    xmlDocument.LoadXml(xlmstring);
                    FromXml(xmlDocument.DocumentElement);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true in every case. When the file exists, load errors are swallowed and Items
        /// keeps whatever Load or FromXml left. When it does not exist, the items come from the
        /// files in FilesPath instead.
        /// </summary>
        public bool FromFile(string filename)
        {
            if (File.Exists(filename))
            {
                XmlDocument xmlDocument = new XmlDocument();
                try
                {
                    xmlDocument.Load(filename);
                    FromXml(xmlDocument.DocumentElement);
                }
                catch (Exception)
                {
                }
            }
            else
                GetNewFilesFromDirectory();

            return true;
        }

        /// <summary>
        /// Walks backwards so that removing an item does not shift the indexes still to be checked.
        /// Only Image and Video items are checked against the disk.
        /// </summary>
        public void RemoveNotExistedFilesFromPlaylist()
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                PlaylistItem item = Items[i];
                if (item.PlaylistItemType == PlaylistItemType.Image || item.PlaylistItemType == PlaylistItemType.Video)
                {
                    if (!File.Exists(FileNameWithPath(i)))
                    {
                        Delete(i);
                    }
                }
            }
        }

        /// <summary>
        /// Creates FilesPath when it is missing, then offers each file name except playlist.xml (in
        /// any case) to AddFileIfNotExists.
        /// </summary>
        public bool GetNewFilesFromDirectory()
        {
            bool anyFileAdded = false;
            string dir = FilesPath;

            if (!System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);

            System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(dir);
            System.IO.FileInfo[] Files = d.GetFiles("*.*");
            foreach (System.IO.FileInfo file in Files)
            {
                if (!file.Name.ToLower().Equals("playlist.xml"))
                {
                    // The call comes before || so that it runs for every file. With the operands
                    // swapped, files after the first true result would never be offered.
                    anyFileAdded = AddFileIfNotExists(file.Name) || anyFileAdded;
                }
            }
            return anyFileAdded;
        }

        public bool ItemExtraDataExists(string extraDataString)
        {
            foreach (PlaylistItem item in Items)
            {
                // Compares case-insensitively through ToLower. Items with a null or empty
                // ExtraDataString never match.
                if (!string.IsNullOrEmpty(item.ExtraDataString) && item.ExtraDataString.ToLower().Equals(extraDataString.ToLower()))
                    return true;
            }
            return false;
        }

        private bool AddFileIfNotExists(string fullFilename)
        {
            // Only the name part is kept, and it is matched case-sensitively against existing
            // FileName values.
            String filename = Path.GetFileName(fullFilename);
            bool fileExists = false;
            foreach (PlaylistItem item in Items)
            {
                if (item.FileName.Equals(filename))
                    fileExists = true;
            }

            if (!fileExists)
            {
                PlaylistItem plItem = new PlaylistItem();
                plItem.FileName = filename;
                // New items are enabled and valid for the full date range.
                plItem.DateFrom = DateTime.MinValue;
                plItem.DateTo = DateTime.MaxValue;
                plItem.Enabled = true;
                bool fileExtOk = false;
                // The order of the checks decides the type: media, then image, PDF, PowerPoint and
                // documents. For example, "clip.MOV" has the extension ".MOV", which matches "mov"
                // and becomes Video. Music, xps, html, xml and csv files match none of these
                // checks and are not added.
                if (Constants.IsMediaSurfaceExtension(Path.GetExtension(filename)))
                {
                    plItem.PlaylistItemType = PlaylistItemType.Video;
                    fileExtOk = true;
                }
                else if (Constants.IsImageSurfaceExtension(Path.GetExtension(filename)))
                {
                    plItem.PlaylistItemType = PlaylistItemType.Image;
                    fileExtOk = true;
                }
                else if (Constants.IsPdfSurfaceExtension(Path.GetExtension(filename)))
                {
                    plItem.PlaylistItemType = PlaylistItemType.PdfFile;
                    fileExtOk = true;
                }
                else if (Constants.IsPowerPointSurfaceExtension(Path.GetExtension(filename)))
                {
                    plItem.PlaylistItemType = PlaylistItemType.PowerPointFile;
                    fileExtOk = true;
                }
                else if (Constants.IsRichTextSurfaceExtension(Path.GetExtension(filename)))
                {
                    plItem.PlaylistItemType = PlaylistItemType.Documents;
                    fileExtOk = true;
                }

                if (fileExtOk)
                    Items.Add(plItem);

            }
            return !fileExists;
        }

        public void FromXml(XmlNode node)
        {
            // Items is cleared first, so the result reflects only this node. Every child node
            // becomes an item, whatever its element name.
            this.Items.Clear();

            XmlNodeList list = node.ChildNodes;

            for (int i = 0; i <= list.Count - 1; i++)
            {
                XmlNode childNode = list[i];
                PlaylistItem item = new PlaylistItem();
                item.FromXml(childNode);
                this.Items.Add(item);
            }
        }

        public void ToFile(string filename)
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement rootNode = xmlDocument.CreateElement("Items");
            xmlDocument.AppendChild(rootNode);

            ToXml(rootNode);

            xmlDocument.Save(filename);
        }

        /// <summary>
        /// Writes only the listed indexes, in argument order, and skips out-of-range ones. With 3
        /// items, ToStringXml(2, 0, 9) writes item 2 and then item 0. The text has the same Items
        /// root that FromString reads.
        /// </summary>
        public string ToStringXml(params int[] itemsPos)
        {
            XmlDocument xmlDocument = new XmlDocument();
            XmlElement rootNode = xmlDocument.CreateElement("Items");
            xmlDocument.AppendChild(rootNode);

            foreach (int itemIndex in itemsPos)
            {
                if (itemIndex >= 0 && itemIndex < this.Items.Count)
                    this.Items[itemIndex].ToXml(XmlUtils.AddNode(rootNode, "Item"));
            }
            return XmlUtils.XmlDocumentToFormattedString(xmlDocument);
        }

        /// <summary>
        /// Appends one Item element per entry under rootNode, in list order. ToFile calls this on a
        /// fresh Items root, and Save then overwrites the target file.
        /// </summary>
        public void ToXml(XmlNode rootNode)
        {
            foreach (PlaylistItem item in this.Items)
            {
                item.ToXml(XmlUtils.AddNode(rootNode, "Item"));
            }
        }

    }
}
