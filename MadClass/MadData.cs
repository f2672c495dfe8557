/*
 * Stores and reloads a set of small XML files, each held by one nested class that pairs a public
 * list with its own file. Every class gets a data path prefix in its constructor, loads its file
 * right away if the file exists, and lets callers edit the list directly. Each `Save` then
 * rewrites the whole file from that list. File names are built by appending a constant, plus a
 * year, month or day name where needed, straight onto the prefix. `MadTag` and `Ingred` hand out
 * integer keys, and `GetMaxTag` gives the next key after the largest in use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.IO;

namespace MadClass
{
    /// <summary>
    /// Holds the shared enums, file name constants and unit list, with the persistence classes
    /// nested inside; none of the nested classes reads any state from a `MadData` instance.
    /// </summary>
    public class MadData
    {
        /// <summary>
        /// dNull occupies 0 so that weekday members start at 1; the member names are also used in
        /// DagTag file names, so renaming one changes which file is read.
        /// </summary>
        public enum Day
        {
            dNull,
            dMandag,
            dTirsdag,
            dOnsdag,
            dTorsdag,
            dFredag,
            dLordag,
            dSondag
        };

        /// <summary>
        /// `mNull` takes 0, so `mJan` to `mDecember` have the values 1 to 12 in calendar order. The
        /// member names also end up in `MadListe` file names, so renaming one changes which file is
        /// read.
        /// </summary>
        public enum Month
        {
            mNull,
            mJan,
            mFeb,
            mMarts,
            mApril,
            mMaj,
            mJuni,
            mJuli,
            mAugust,
            mSeptemper,
            mOktober,
            mNovember,
            mDecember
        };
        /// <summary>
        /// Maps a zero-based month index to the enum, so the result is one higher than the input: 0
        /// gives `mJan` (value 1) and 11 gives `mDecember` (value 12).
        /// </summary>
        public static Month GetMonth(int amaaned)
        {
            Month mm = Month.mNull;
            switch (amaaned)
            {
                case 0:
                    mm = Month.mJan;
                    break;
                case 1:
                    mm = Month.mFeb;
                    break;
                case 2:
                    mm = Month.mMarts;
                    break;
                case 3:
                    mm = Month.mApril;
                    break;
                case 4:
                    mm = Month.mMaj;
                    break;
                case 5:
                    mm = Month.mJuni;
                    break;
                case 6:
                    mm = Month.mJuli;
                    break;
                case 7:
                    mm = Month.mAugust;
                    break;
                case 8:
                    mm = Month.mSeptemper;
                    break;
                case 9:
                    mm = Month.mOktober;
                    break;
                case 10:
                    mm = Month.mNovember;
                    break;
                case 11:
                    mm = Month.mDecember;
                    break;
            }
            // Any index outside 0 to 11, such as 12 or -1, matches no case and returns `mNull`.
            return mm;
        }

        /// <summary>
        /// These are joined straight onto the data path with no separator added, so the path passed
        /// to each class must already end with one. `MadListe` and `DagTag` carry no extension
        /// because more text and ".xml" are appended after them.
        /// </summary>
        public const string MadListeFilNavn = "MadListe";
        public const string MadDatoFilNavn = "MadDato.xml";
        public const string MadRetFilNavn = "MadRetter.xml";
        public const string DagTagFilNavn = "DagTag";
        public const string MadTagFilNavn = "MadTag.xml";
        public const string IngredFilNavn = "Ingred.xml";

        public MadData(string datapath)
        {
        }


        /// <summary>
        /// Meal list for a single year and month: the constructor loads the matching file, callers
        /// edit `Datoer`, and `Save` writes the list back to that same file.
        /// </summary>
        public class MadListe
        {
            private string _datapath;
            private Month _maaned;
            private int _aar;
            /// <summary>
            /// Filled by `Load` in the same order as the elements in the file, and written back in
            /// list order; the code neither sorts the entries nor checks for duplicate dates.
            /// </summary>
            public List<MadDato> Datoer = new List<MadDato>();
            /// <summary>
            /// Changing `Maaned` after construction changes the file name that `Save` writes to,
            /// but it does not reload `Datoer`.
            /// </summary>
            public Month Maaned
            {
                get { return _maaned; }
                set { _maaned = value; }
            }

            public MadListe(string datapath, Month maaned, int aar)
            {
                _datapath = datapath;
                _maaned = maaned;
                _aar = aar;
                Load();
            }

            /// <summary>
            /// Year digits and the month member name are appended to the prefix; for example, a
            /// prefix "data/" with `mMaj` gives "data/MadListe", then the year digits, then
            /// "mMaj.xml".
            /// </summary>
            private string FilNavn()
            {
                return _datapath + MadListeFilNavn + _aar.ToString() + Convert.ToString(_maaned) + ".xml";
            }
            /// <summary>
            /// Called only from the constructor, so each instance reads its file once.
            /// </summary>
            private void Load()
            {

                // With no file the list simply stays empty, and the first `Save` creates the file.
                if (!File.Exists(FilNavn())) return;
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(FilNavn());
                Datoer.Clear();
                foreach (XmlNode child in doc.DocumentElement.ChildNodes)
                {
                    MadDato m = new MadDato();
                    // The date is taken positionally from the element's first attribute, whatever
                    // that attribute is named.
                    XmlAttribute attr = child.Attributes[0];
                    try
                    {
                        // If the text does not parse, `Dato` keeps `default(DateTime)`, the entry
                        // is still added with its `Ret`, and the next `Save` writes that default
                        // date.
                        m.Dato = Convert.ToDateTime(attr.Value);
                    }
                    catch { }
                    // `InnerText` returns the CDATA content that `Save` wrote, without the CDATA
                    // markers.
                    m.Ret = child.InnerText;
                    Datoer.Add(m);
                }
            }
            /// <summary>
            /// Replaces the file entirely, so any entry removed from `Datoer` is gone from disk
            /// after this call.
            /// </summary>
            public void Save()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<MadDatoer></MadDatoer>");
                XmlNode ch;
                XmlAttribute attr;
                XmlCDataSection ndc;
                foreach (MadDato dato in Datoer)
                {
                    ch = doc.CreateNode(XmlNodeType.Element, "MadDato", "");
                    attr = doc.CreateAttribute("Dato");
                    // Written in the sortable ISO 8601 format, which Convert.ToDateTime reads back
                    // in any culture; files written earlier in the current culture's format still load.
                    attr.Value = dato.Dato.ToString("s", CultureInfo.InvariantCulture);
                    ch.Attributes.Append(attr);
                    ndc = doc.CreateCDataSection(dato.Ret);
                    ch.AppendChild(ndc);
                    doc.DocumentElement.AppendChild(ch);
                }
                doc.Save(FilNavn());
            }
        }
        /// <summary>
        /// One entry in a `MadListe`: a date and the `Ret` text stored for it.
        /// </summary>
        public class MadDato
        {
            public DateTime Dato { get; set; }
            public string Ret { get; set; }
            public MadDato() { }
        }
        /// <summary>
        /// Collection of `MadRet` entries stored in one file under the data path. It is loaded in
        /// the constructor and rewritten entirely by `Save`.
        /// </summary>
        public class MadRetter
        {
            string _datapath;
            public List<MadRet> Madretter = new List<MadRet>();
            public MadRetter(string datapath)
            {
                _datapath = datapath;
                Load();
            }
            /// <summary>
            /// Child elements are matched by name, so their order in the file does not matter, and
            /// elements with unknown names are skipped.
            /// </summary>
            private void Load()
            {
                if (!File.Exists(_datapath + MadRetFilNavn)) return;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_datapath + MadRetFilNavn);
                Madretter.Clear();
                foreach (XmlNode ch in doc.DocumentElement.ChildNodes)
                {
                    MadRet m = new MadRet();
                    foreach (XmlNode leaf in ch.ChildNodes)
                    {
                        if (leaf.Name.Equals("Navn")) m.Navn = leaf.InnerText;
                        if (leaf.Name.Equals("Link")) m.Link = leaf.InnerText;
                        if (leaf.Name.Equals("Beskrivelse")) m.Beskrivelse = leaf.InnerText;
                        if (leaf.Name.Equals("Tags"))
                        {
                            foreach (XmlNode k in leaf.ChildNodes)
                            {
                                // A non-numeric tag text makes `Convert.ToInt32` throw. Nothing
                                // here catches it, so the exception leaves `Load` and the
                                // constructor with the list only partly filled.
                                m.Tags.Add(Convert.ToInt32(k.InnerText));
                            }
                        }
                        if (leaf.Name.Equals("Ingreds"))
                        {
                            // Each `Ingred` element becomes one `MadIngredClass`, built from its
                            // `Key`, `Antal` and `Type` children.
                            MadIngredClass mi;
                            foreach (XmlNode i in leaf.ChildNodes)
                            {
                                mi = new MadIngredClass();
                                foreach (XmlNode k in i.ChildNodes)
                                {
                                    // An ingredient element without a `Key` child keeps `Key` at
                                    // 0. A `Key` that is not numeric throws in the same way as a
                                    // bad tag.
                                    if (k.Name.Equals("Key")) mi.Key = Convert.ToInt32(k.InnerText);
                                    if (k.Name.Equals("Antal")) mi.Antal = k.InnerText;
                                    if (k.Name.Equals("Type")) mi.Type = k.InnerText;
                                }
                                // The entry is added even when some children are missing, so
                                // `Antal` or `Type` can be null.
                                m.Ingred.Add(mi);
                            }
                        }
                    }
                    Madretter.Add(m);
                }
            }
            /// <summary>
            /// Writes elements under the same names that `Load` matches on, so the file
            /// round-trips. Text fields go into CDATA sections, so markup characters in names or
            /// descriptions need no escaping.
            /// </summary>
            public void Save()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Retter></Retter>");
                XmlNode ch;
                XmlNode leaf;
                XmlCDataSection ndc;
                foreach (MadRet ret in Madretter)
                {
                    ch = doc.CreateNode(XmlNodeType.Element, "Ret", "");
                    leaf = doc.CreateNode(XmlNodeType.Element, "Navn", "");
                    ndc = doc.CreateCDataSection(ret.Navn);
                    leaf.AppendChild(ndc);
                    ch.AppendChild(leaf);
                    leaf = doc.CreateNode(XmlNodeType.Element, "Link", "");
                    ndc = doc.CreateCDataSection(ret.Link);
                    leaf.AppendChild(ndc);
                    ch.AppendChild(leaf);
                    leaf = doc.CreateNode(XmlNodeType.Element, "Beskrivelse", "");
                    ndc = doc.CreateCDataSection(ret.Beskrivelse);
                    leaf.AppendChild(ndc);
                    ch.AppendChild(leaf);
                    leaf = doc.CreateNode(XmlNodeType.Element, "Tags", "");
                    XmlNode n;
                    foreach (int tag in ret.Tags)
                    {
                        n = doc.CreateNode(XmlNodeType.Element, "Tag", "");
                        ndc = doc.CreateCDataSection(tag.ToString());
                        n.AppendChild(ndc);
                        leaf.AppendChild(n);
                    }
                    ch.AppendChild(leaf);
                    leaf = doc.CreateNode(XmlNodeType.Element, "Ingreds", "");
                    foreach (MadIngredClass ingred in ret.Ingred)
                    {
                        n = doc.CreateNode(XmlNodeType.Element, "Ingred", "");
                        XmlNode l = doc.CreateNode(XmlNodeType.Element, "Key", "");
                        // The key is written as plain element text rather than CDATA; `Load` reads
                        // either form through `InnerText`.
                        l.InnerText = ingred.Key.ToString();
                        n.AppendChild(l);
                        l = doc.CreateNode(XmlNodeType.Element, "Antal", "");
                        ndc = doc.CreateCDataSection(ingred.Antal);
                        l.AppendChild(ndc);
                        n.AppendChild(l);
                        l = doc.CreateNode(XmlNodeType.Element, "Type", "");
                        ndc = doc.CreateCDataSection(ingred.Type);
                        l.AppendChild(ndc);
                        n.AppendChild(l);
                        leaf.AppendChild(n);
                    }
                    ch.AppendChild(leaf);
                    doc.DocumentElement.AppendChild(ch);
                }
                doc.Save(_datapath + MadRetFilNavn);
            }
        }
        /// <summary>
        /// A single dish. `Tags` and `Ingred` start as empty lists, so `Save` can loop over them
        /// even when nothing was added.
        /// </summary>
        public class MadRet
        {
            public string Navn { get; set; }
            public string Link { get; set; }
            public string Beskrivelse { get; set; }
            public List<int> Tags = new List<int>();
            public List<MadIngredClass> Ingred = new List<MadIngredClass>();
            public MadRet() { }
        }

        /// <summary>
        /// Tag keys for one weekday, stored in a separate file per `Day` value.
        /// </summary>
        public class DagTag
        {
            private string _datapath;
            private Day _dag;
            private List<int> _tags = new List<int>();
            public DagTag(string datapath, Day dag)
            {
                _datapath = datapath;
                _dag = dag;
                Load();
            }
            private void Load()
            {
                // The day's member name is put into the file name: `Day.dMandag` gives the prefix
                // followed by "DagTagdMandag.xml".
                if (!File.Exists(_datapath + DagTagFilNavn + _dag.ToString() + ".xml")) return;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_datapath + DagTagFilNavn + _dag.ToString() + ".xml");
                // `Tags` returns the same list object as `_tags`, so this clears and refills the
                // field directly.
                Tags.Clear();
                foreach (XmlNode child in doc.DocumentElement.ChildNodes)
                {
                    Tags.Add(Convert.ToInt32(child.InnerText));
                }
            }
            /// <summary>
            /// Writes one `DAGTAG` element per key, in list order, to the file for the current
            /// `Dag`. Changing `Dag` first makes `Save` write to that other day's file.
            /// </summary>
            public void Save()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<DAGTAGS></DAGTAGS>");
                XmlNode ch;
                XmlCDataSection ndc;
                foreach (int tag in _tags)
                {
                    ch = doc.CreateNode(XmlNodeType.Element, "DAGTAG", "");
                    ndc = doc.CreateCDataSection(tag.ToString());
                    ch.AppendChild(ndc);
                    doc.DocumentElement.AppendChild(ch);
                }
                doc.Save(_datapath + DagTagFilNavn + _dag.ToString() + ".xml");
            }
            public Day Dag
            {
                get { return _dag; }
                set { _dag = value; }
            }
            /// <summary>
            /// Has no setter, but callers can still add to or remove from the list it returns, and
            /// `Save` writes those changes.
            /// </summary>
            public List<int> Tags
            {
                get { return _tags; }
            }
        }
        /// <summary>
        /// Unit strings. Index 0 is an empty entry, which gives a blank choice ahead of the units.
        /// </summary>
        public static List<string> IngredAntalType = new List<string>{
            "",
                "dåse(r)",
                "fed",
                "g",
                "kg",
                "knivspids",
                "l",
                "spsk",
                "stk",
                "tsk",
                "pakke(r)",
                "pose(r)"
                };

        /// <summary>
        /// Pairs an integer key with tag text; `MadTag` loads and saves these and uses the key for
        /// lookups.
        /// </summary>
        public class TagClass
        {
            public int Key { get; set; }
            public string TagStr { get; set; }
        }

        /// <summary>
        /// Ingredient register loaded from and saved to one file under the data path. It hands out
        /// integer keys through `GetMaxTag` and lets callers look entries up by key.
        /// </summary>
        public class Ingred
        {
            private string _datapath;
            public List<IngredClass> Ingreds = new List<IngredClass>();
            public Ingred(string datapath)
            {
                _datapath = datapath; Load();  
            }
            /// <summary>
            /// Public, so it can be called again to reload from disk; it only clears the current
            /// list once the file has been found and parsed.
            /// </summary>
            public void Load()
            {
                if (!File.Exists(_datapath + IngredFilNavn)) return;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_datapath + IngredFilNavn);
                Ingreds.Clear();
                XmlAttribute attr;
                IngredClass ingred;
                foreach (XmlNode child in doc.DocumentElement.ChildNodes)
                {
                    // Any failure inside this block, such as a missing attribute, a non-numeric
                    // key or fewer than two child nodes, drops that element silently and moves on
                    // to the next.
                    try
                    {
                        attr = child.Attributes[0];
                        ingred = new IngredClass();
                        ingred.Key = Convert.ToInt32(attr.Value);
                        // The fields are read by position: the first child is taken as the name
                        // and the second as the note. This matches the `ING` then `NOTAT` order
                        // that `Save` writes.
                        ingred.Ingred = child.ChildNodes[0].InnerText;
                        ingred.Notat = child.ChildNodes[1].InnerText;
                        // The entry is added only after every field was read, so a half-read
                        // element never reaches the list.
                        Ingreds.Add(ingred);
                    }
                    catch { }
                }
            }

            /// <summary>
            /// The order of `ING` before `NOTAT` inside each `INGRED` must stay as it is, because
            /// `Load` reads those two children by index, not by name.
            /// </summary>
            public void Save()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<INGREDS></INGREDS>");
                XmlNode ch;
                XmlAttribute attr;
                XmlNode leaf;
                XmlCDataSection ndc;
                foreach (IngredClass ingred in Ingreds)
                {
                    ch = doc.CreateNode(XmlNodeType.Element, "INGRED", "");
                    attr = doc.CreateAttribute("Key");
                    attr.Value = ingred.Key.ToString();
                    ch.Attributes.Append(attr);
                    leaf = doc.CreateNode(XmlNodeType.Element, "ING", "");
                    ndc = doc.CreateCDataSection(ingred.Ingred);
                    leaf.AppendChild(ndc);
                    ch.AppendChild(leaf);
                    leaf = doc.CreateNode(XmlNodeType.Element, "NOTAT", "");
                    ndc = doc.CreateCDataSection(ingred.Notat);
                    leaf.AppendChild(ndc);
                    ch.AppendChild(leaf);
                    doc.DocumentElement.AppendChild(ch);
                }
                doc.Save(_datapath + IngredFilNavn);
            }
            /// <summary>
            /// Returns one more than the largest key in use. An empty list gives 1, and keys 3 and
            /// 7 give 8. Because the running maximum starts at 0, negative keys never lower the
            /// result.
            /// </summary>
            public int GetMaxTag()
            {
                int max = 0;
                foreach (IngredClass c in Ingreds)
                {
                    max = Math.Max(max, c.Key);
                }
                return max + 1;
            }
            /// <summary>
            /// Returns the name of the first entry whose key matches, or "" when no entry has that
            /// key.
            /// </summary>
            public string KeytoStr(int akey)
            {
                string t = "";
                IngredClass ingred = Ingreds.Where(c => c.Key == akey).FirstOrDefault();
                if (ingred!=null) t = ingred.Ingred;
                
                return t;
            }
            /// <summary>
            /// Returns null when no entry has the key. If keys repeat, the first match in list
            /// order wins.
            /// </summary>
            public IngredClass KeytoIngred(int akey) 
            {            
                return Ingreds.Where(c => c.Key == akey).FirstOrDefault();
            }
        }
        public class IngredClass
        {
            public int Key { get; set; }
            public string Ingred { get; set; }
            public string Notat { get; set; }
        }

        /// <summary>
        /// An ingredient as used in a `MadRet`: `Key` is an integer key, and `Antal` and `Type` are
        /// kept as free text.
        /// </summary>
        public class MadIngredClass
        {
            public int Key { get; set; }
            public string Antal { get; set; }
            public string Type { get; set; }
        }
        /// <summary>
        /// Tag register stored in one file. It mirrors `Ingred`: positional key attribute,
        /// `GetMaxTag` for the next key, and a lookup that returns "" when the key is missing.
        /// </summary>
        public class MadTag
        {
            private string _datapath;
            public List<TagClass> MadTags = new List<TagClass>();
            public  MadTag(string datapath)
            {
                _datapath = datapath; Load();
            }

            public void Load()
            {
                if (!File.Exists(_datapath + MadTagFilNavn)) return;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_datapath + MadTagFilNavn);
                MadTags.Clear();
                XmlAttribute attr;
                TagClass tag;
                foreach (XmlNode child in doc.DocumentElement.ChildNodes)
                {
                    try
                    {
                        // The key is read from the first attribute, whatever it is named. Elements
                        // that fail to parse are skipped by the empty catch.
                        attr = child.Attributes[0];
                        tag = new TagClass();
                        tag.Key = Convert.ToInt32(attr.Value);
                        // The tag text is the whole inner text of the element, which is the CDATA
                        // written by `Save`.
                        tag.TagStr = child.InnerText;
                        MadTags.Add(tag);
                    }
                    catch { }
                }
            }

            /// <summary>
            /// Rewrites the file with one `TAG` element per entry: the key goes in an attribute and
            /// the text in CDATA.
            /// </summary>
            public void Save()
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<TAGS></TAGS>");
                XmlNode ch;
                XmlAttribute attr;
                XmlCDataSection ndc;
                foreach (TagClass tag in MadTags)
                {
                    ch = doc.CreateNode(XmlNodeType.Element, "TAG", "");
                    attr = doc.CreateAttribute("Key");
                    attr.Value = tag.Key.ToString();
                    ch.Attributes.Append(attr);
                    ndc = doc.CreateCDataSection(tag.TagStr);
                    ch.AppendChild(ndc);
                    doc.DocumentElement.AppendChild(ch);
                }
                doc.Save(_datapath + MadTagFilNavn);
            }
            /// <summary>
            /// Same rule as `Ingred.GetMaxTag`: an empty list gives 1, and keys 2 and 5 give 6.
            /// </summary>
            public int GetMaxTag()
            {
                int max = 0;
                foreach (TagClass c in MadTags)
                {
                    max = Math.Max(max, c.Key);
                }
                return max + 1;
            }
            /// <summary>
            /// Looks up the first tag with the given key and returns its text, or "" if no tag has
            /// that key.
            /// </summary>
            public string KeytoStr(int akey)
            {
                string t="";
                TagClass tag = MadTags.Where(c => c.Key == akey).FirstOrDefault();
                if (tag!=null) t = tag.TagStr;
                
                return t;
            }
        }
    }
}
