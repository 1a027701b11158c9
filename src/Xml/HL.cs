/*
 * Reads and writes a simple XML dialect without using System.Xml. XmlDocument.ParseXML scans the
 * source one character at a time, and an XMLPosition state decides which buffer gets each
 * character: tag name, attribute name, attribute value or text. At each boundary it hands the
 * buffer to AddTagName, AddAttribute, AddText, AddComment or AddBlock. These helpers share a
 * CurrentNode cursor passed by ref, which opening tags move down and closing tags move back up,
 * while they build a tree of XmlNode objects linked through parent, first/last child and sibling
 * references. ToXML walks that tree back to text with tab indentation and CRLF line ends. XmlNode
 * also carries a static XmlNamespace check that works on 12-character strings.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Languages;

namespace PeldeLia.Xml
{
    /// <summary>
    /// Name/value pair stored on an XmlNode. Value is null for an attribute written without "=",
    /// for example the checked in &lt;input checked&gt;, and both values are fixed at construction.
    /// </summary>
    public class XmlAttribute
    {
        private string MyName;
        private string MyValue;

        public XmlAttribute(string NewName, string NewValue)
        {
            MyName = NewName;
            MyValue = NewValue;
        }

        public string Name
        {
            get
            {
                return MyName;
            }
        }

        public string Value
        {
            get
            {
                return MyValue;
            }
        }

        public override string ToString()
        {
            // Debug form such as [id=5]. The value is shown raw, without encoding.
            return "[" + Name + "=" + Value + "]";
        }

        public string ToXML()
        {
            // A null value comes from the parser for attributes that had no "=value", so the bare
            // name is written back out.
            if (Value == null) return Name;
            // For example, Name "a" with Value x"y is written as a="..." with the value passed
            // through Tools.AttEncode, so quotes and other special characters are escaped for
            // attribute context.
            return Name + "=\"" + Tools.AttEncode(Value) + "\"";
        }
    }

    /// <summary>
    /// Holds only the root element. ParseXML fills it, and the tree hangs off MyDocumentElement
    /// through XmlNode links.
    /// </summary>
    public class XmlDocument
    {
        // Fields
        private XmlNode MyDocumentElement;

        /// <summary>
        /// Decodes entities in the value before storing it. Decode passes null through, so
        /// valueless attributes stay null. Attributes seen while no element is open (CurrentNode
        /// null) are dropped.
        /// </summary>
        private void AddAttribute(string Name, string Value, ref XmlNode CurrentNode)
        {
            if (CurrentNode != null)
            {
                CurrentNode.AddAttribute(Name, Decode(Value));
            }
        }

        /// <summary>
        /// Adds CDATA content as a "#Text" child without entity decoding, so "&amp;amp;" inside a
        /// CDATA block stays literal. It is only added while an element is open and that element
        /// has no element children yet.
        /// </summary>
        private void AddBlock(string Text, ref XmlNode CurrentNode)
        {
            if ((CurrentNode != null) && (!CurrentNode.HasChildren))
            {
                XmlNode node = new XmlNode("#Text", Text);
                if (CurrentNode == null)
                {
                    MyDocumentElement = node;
                }
                else
                {
                    CurrentNode.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// Adds decoded comment text as a "#Comment" child of the open element. Comments that
        /// appear while no element is open are discarded.
        /// </summary>
        private void AddComment(string Text, ref XmlNode CurrentNode)
        {
            if (CurrentNode != null)
            {
                XmlNode node = new XmlNode("#Comment", Decode(Text));
                if (CurrentNode == null)
                {
                    MyDocumentElement = node;
                    return;
                }
                else
                {
                    CurrentNode.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// Interprets the raw tag name collected by the parser. There are three forms: "/name" is a
        /// closing tag, "name/" is a self-closing tag with no space before the slash, and anything
        /// else opens an element.
        /// </summary>
        private void AddTagName(string TagName, ref XmlNode CurrentNode)
        {
            // For a closing tag, walks up from the current node until it finds a node with that
            // exact name, then makes that node's parent current. For example, with a>b>c open,
            // "</b>" passes c and b and leaves a current. If no ancestor matches, the cursor ends
            // at null, and the next opening tag then becomes MyDocumentElement.
            if (TagName.StartsWith("/"))
            {
                TagName = TagName.Substring(1);
                while (CurrentNode != null)
                {
                    if (CurrentNode.Name == TagName)
                    {
                        CurrentNode = CurrentNode.ParentNode;
                        return;
                    }
                    else
                    {
                        CurrentNode = CurrentNode.ParentNode;
                    }
                }
            }
            else if (TagName.EndsWith("/"))
            {
                TagName = TagName.Substring(0, TagName.Length - 1);
                XmlNode node3 = new XmlNode(TagName);
                if (CurrentNode == null)
                {
                    MyDocumentElement = node3;
                    return;
                }
                else
                {
                    CurrentNode.AppendChild(node3);
                    return;
                }
            }
            else
            {
                // An opening tag becomes the new cursor, so the attributes and content that follow
                // attach to it. If no node is open, it becomes the root.
                XmlNode node = new XmlNode(TagName);
                if (CurrentNode == null)
                {
                    CurrentNode = node;
                    MyDocumentElement = node;
                    return;
                }
                else
                {
                    CurrentNode.AppendChild(node);
                    CurrentNode = node;
                    return;
                }
            }
        }

        /// <summary>
        /// Same placement rule as AddBlock, but the text is entity-decoded. Whitespace between tags
        /// also arrives here as text. When the first element child is later appended, AppendChild
        /// removes that earlier text again, so text survives only in elements that have no element
        /// children.
        /// </summary>
        private void AddText(string Text, ref XmlNode CurrentNode)
        {
            if ((CurrentNode != null) && (!CurrentNode.HasChildren))
            {
                XmlNode node = new XmlNode("#Text", Decode(Text));
                if (CurrentNode == null)
                {
                    MyDocumentElement = node;
                }
                else
                {
                    CurrentNode.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// Serialises from the root at indent level 0. The result is an empty string when nothing
        /// has been parsed.
        /// </summary>
        public string ToXML()
        {
            HCStringBuilder b = new HCStringBuilder();
            if (MyDocumentElement != null)
            {
                b.Append(MyDocumentElement.ToXML(0));
            }
            return b.ToString();
        }

        /// <summary>
        /// Null until ParseXML has opened at least one tag.
        /// </summary>
        public XmlNode DocumentElement
        {
            get
            {
                return MyDocumentElement;
            }
        }

        /// <summary>
        /// Collects matching nodes in pre-order, depth-first order, including the root if it
        /// matches. The comparison is case-sensitive. Because text and comment nodes carry the
        /// names "#Text" and "#Comment", they can be searched for too.
        /// </summary>
        public List<XmlNode> GetElementsByTagName(string Name)
        {
            List<XmlNode> l = new List<XmlNode>();
            if (MyDocumentElement != null)
            {
                this.GetElementsByTagName(Name, this.MyDocumentElement, l);
            }
            return l;
        }

        /// <summary>
        /// Recursive step: checks the node itself first, then each child in sibling order, and
        /// appends every match to the caller's list L.
        /// </summary>
        public void GetElementsByTagName(string Name, XmlNode CurrentNode, List<XmlNode> L)
        {
            if (CurrentNode != null)
            {
                if (CurrentNode.Name == Name)
                {
                    L.Add(CurrentNode);
                }
                for (XmlNode node = CurrentNode.FirstChild; node != null; node = node.NextSibling)
                {
                    this.GetElementsByTagName(Name, node, L);
                }
            }
        }

        /// <summary>
        /// LoadXml and Load both end in ParseXML. Load first reads the file contents through
        /// HCIO.Load.
        /// </summary>
        public void LoadXml(string Source)
        {
            ParseXML(Source);
        }

        public void Load(string Filename)
        {
            ParseXML(HCIO.Load(Filename));
        }

        /// <summary>
        /// State machine over the characters of Source. None means before the first tag, InTagName
        /// follows '&lt;', InName is the attribute area after the tag name, InValue follows '=',
        /// and InValueQuote is inside double quotes. Between is content, and Comment and Block
        /// collect comment or CDATA text. InEncoding skips everything up to the next '&gt;'. Each
        /// case below either appends the character to the buffer of the current state or, at a
        /// boundary, flushes that buffer and changes state.
        /// </summary>
        public void ParseXML(string Source)
        {
            try
            {
                char ch;
                XmlDocument.XMLPosition position = XmlDocument.XMLPosition.None;
                HCStringBuilder tagName = new HCStringBuilder();
                HCStringBuilder text = new HCStringBuilder();
                HCStringBuilder attrName = new HCStringBuilder();
                HCStringBuilder attrValue = new HCStringBuilder();
                XmlNode CurrentNode = null;
                // A non-empty source must have '<' as its first or second character. For example,
                // " <a/>" is accepted, while "x" and "  <a/>" (two leading spaces) throw
                // FormatException. An empty source passes and leaves DocumentElement null.
                if (((Source.Length > 0) && (Source[0] != '<')) && ((Source.Length < 2) || (Source[1] != '<')))
                {
                    throw new FormatException(PeldeLia.Languages.Lang.Get("ErrorXMLFirst"));
                }
                for (int i = 0; i < Source.Length; i++)
                {
                    ch = Source[i];
                    switch (ch)
                    {
                        // Outside values, comments and CDATA, '<' starts a tag name. If text is
                        // pending in Between, that text is flushed first. Inside quoted or
                        // unquoted values and inside comment or CDATA text, '<' is kept literally.
                        // In InTagName or InName it is ignored.
                        case '<':
                            if ((position == XmlDocument.XMLPosition.Between) && (text.Length > 0))
                            {
                                AddText(text.ToString(), ref CurrentNode);
                                text.Length = 0;
                                position = XmlDocument.XMLPosition.InTagName;
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                            {
                                attrValue.Append(ch);
                            }
                            else if ((position == XmlDocument.XMLPosition.Comment) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.None) || (position == XmlDocument.XMLPosition.Between)))
                            {
                                position = XmlDocument.XMLPosition.InTagName;
                            }
                            continue;
                        // '>' ends the tag. A pending valueless attribute, unquoted value or tag
                        // name is flushed, and the state becomes Between. For example, "<a x=1>"
                        // adds x with value "1". After a closing quote the state is already
                        // InName, so the InName branch below simply moves to Between. From
                        // InEncoding the state returns to None, so the next '<' starts a new tag.
                        case '>':
                            if ((position == XmlDocument.XMLPosition.InName) && (attrName.Length > 0))
                            {
                                AddAttribute(attrName.ToString(), null, ref CurrentNode);
                                attrName.Length = 0;
                                position = XmlDocument.XMLPosition.Between;
                            }
                            else if (position == XmlDocument.XMLPosition.InValue)
                            {
                                AddAttribute(attrName.ToString(), attrValue.ToString(), ref CurrentNode);
                                attrName.Length = 0;
                                attrValue.Length = 0;
                                position = XmlDocument.XMLPosition.Between;
                            }
                            else if ((position == XmlDocument.XMLPosition.InTagName) && (tagName.Length > 0))
                            {
                                AddTagName(tagName.ToString(), ref CurrentNode);
                                tagName.Length = 0;
                                position = XmlDocument.XMLPosition.Between;
                            }
                            else if (position == XmlDocument.XMLPosition.InValueQuote)
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            else if (position == XmlDocument.XMLPosition.InEncoding)
                            {
                                position = XmlDocument.XMLPosition.None;
                            }
                            else if (position == XmlDocument.XMLPosition.InName)
                            {
                                position = XmlDocument.XMLPosition.Between;
                            }
                            continue;
                        // '?' directly after '<' switches to InEncoding and discards the collected
                        // name, so a declaration such as <?xml version="1.0"?> is skipped entirely
                        // up to its '>'.
                        case '?':
                            if (position == XmlDocument.XMLPosition.InTagName)
                            {
                                tagName.Length = 0;
                                position = XmlDocument.XMLPosition.InEncoding;
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            continue;
                        // '!' is special only directly after '<' with no name collected yet.
                        // "<!--" enters Comment, and i += 2 skips both dashes. "<![CDATA[" enters
                        // Block, and i += 7 skips the seven characters after '!'. The bound checks
                        // keep i+2 and the 7-character substring inside Source.
                        case '!':
                            if (((position == XmlDocument.XMLPosition.InTagName) && (tagName.Length == 0)) && (i < (Source.Length - 2)))
                            {
                                if ((Source[i + 1] == '-') && (Source[i + 2] == '-'))
                                {
                                    position = XmlDocument.XMLPosition.Comment;
                                    i += 2;
                                }
                                else if (((i < (Source.Length - 7)) && (position == XmlDocument.XMLPosition.InTagName)) && (tagName.Length == 0) && (Source.Substring(i + 1, 7) == "[CDATA["))
                                {
                                    position = XmlDocument.XMLPosition.Block;
                                    i += 7;
                                }
                                else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                                {
                                    attrValue.Append(ch);
                                }
                                else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                                {
                                    text.Append(ch);
                                }
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            continue;
                        // A comment ends at "-->" once some comment text has been collected. The
                        // text is flushed as a comment node, and i += 2 skips "->". Any other '-'
                        // is an ordinary character in the active buffer, which lets names such as
                        // data-id and my-tag keep their dashes.
                        case '-':
                            if ((((position == XmlDocument.XMLPosition.Comment) && (text.Length > 0)) && (i < (Source.Length - 2))) && ((Source[i + 1] == '-') && (Source[i + 2] == '>')))
                            {
                                AddComment(text.ToString(), ref CurrentNode);
                                text.Length = 0;
                                i += 2;
                                position = XmlDocument.XMLPosition.Between;
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            else if (position == XmlDocument.XMLPosition.InName)
                            {
                                attrName.Append(ch);
                            }
                            else if (position == XmlDocument.XMLPosition.InTagName)
                            {
                                tagName.Append(ch);
                            }
                            continue;
                        // A CDATA block ends at "]]>" once some content has been collected. The
                        // content is flushed, i += 2 skips "]>", and the state becomes Between.
                        case ']':
                            if ((((position == XmlDocument.XMLPosition.Block) && (text.Length > 0)) && (i < (Source.Length - 2))) && ((Source[i + 1] == ']') && (Source[i + 2] == '>')))
                            {
                                AddBlock(text.ToString(), ref CurrentNode);
                                text.Length = 0;
                                i += 2;
                                position = XmlDocument.XMLPosition.Between;
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            continue;
                        // Whitespace ends a tag name. The element is opened here, before its
                        // attributes are read, which is why AddAttribute can target CurrentNode.
                        // Whitespace also ends a valueless attribute or an unquoted value. Inside
                        // quotes, comments, CDATA or content it is kept as text.
                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                            if ((position == XmlDocument.XMLPosition.InTagName) && (tagName.Length > 0))
                            {
                                AddTagName(tagName.ToString(), ref CurrentNode);
                                tagName.Length = 0;
                                position = XmlDocument.XMLPosition.InName;
                            }
                            else if ((position == XmlDocument.XMLPosition.InName) && (attrName.Length > 0))
                            {
                                AddAttribute(attrName.ToString(), null, ref CurrentNode);
                                attrName.Length = 0;
                                position = XmlDocument.XMLPosition.InName;
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) && (attrName.Length > 0))
                            {
                                AddAttribute(attrName.ToString(), attrValue.ToString(), ref CurrentNode);
                                attrName.Length = 0;
                                attrValue.Length = 0;
                                position = XmlDocument.XMLPosition.InName;
                            }
                            else if (position == XmlDocument.XMLPosition.InValueQuote)
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            continue;
                        // In the attribute area, '/' marks a self-closing tag. Any pending
                        // attribute is flushed, and the cursor steps back to the parent, because
                        // the element was already opened at the whitespace. InEncoding then skips
                        // to '>'. For example, "<img src=a />" adds src and returns to img's
                        // parent. Inside a tag name the slash is kept, producing "/a" or "br/" for
                        // AddTagName.
                        case '/':
                            if ((position == XmlDocument.XMLPosition.InName) && (attrName.Length > 0))
                            {
                                AddAttribute(attrName.ToString(), null, ref CurrentNode);
                                attrName.Length = 0;
                                position = XmlDocument.XMLPosition.InEncoding;
                                CurrentNode = CurrentNode.ParentNode;
                            }
                            else if (position == XmlDocument.XMLPosition.InValue)
                            {
                                AddAttribute(attrName.ToString(), attrValue.ToString(), ref CurrentNode);
                                attrName.Length = 0;
                                attrValue.Length = 0;
                                position = XmlDocument.XMLPosition.InEncoding;
                                CurrentNode = CurrentNode.ParentNode;
                            }
                            else if (position == XmlDocument.XMLPosition.InName)
                            {
                                position = XmlDocument.XMLPosition.InEncoding;
                                CurrentNode = CurrentNode.ParentNode;
                            }
                            else if (position == XmlDocument.XMLPosition.InValueQuote)
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            else if (position == XmlDocument.XMLPosition.InTagName)
                            {
                                tagName.Append(ch);
                            }
                            continue;
                        // '=' moves from attribute name to value only when a name is pending.
                        // Elsewhere it is kept literally inside values and text.
                        case '=':
                            if ((position == XmlDocument.XMLPosition.InName) && (attrName.Length > 0))
                            {
                                position = XmlDocument.XMLPosition.InValue;
                            }
                            else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                            {
                                attrValue.Append(ch);
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            continue;
                        // The first double quote after '=' opens a quoted value. The next one
                        // stores the attribute, even if the value is empty (""), and returns to
                        // InName. Single quotes are not recognised, so x='1' keeps the apostrophes
                        // as part of the value.
                        case '"':
                            if (position == XmlDocument.XMLPosition.InValue)
                            {
                                position = XmlDocument.XMLPosition.InValueQuote;
                            }
                            else if (position == XmlDocument.XMLPosition.InValueQuote)
                            {
                                AddAttribute(attrName.ToString(), attrValue.ToString(), ref CurrentNode);
                                attrName.Length = 0;
                                attrValue.Length = 0;
                                position = XmlDocument.XMLPosition.InName;
                            }
                            else if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                            {
                                text.Append(ch);
                            }
                            continue;
                    }
                    // Characters with no special meaning go to the buffer of the current state. In
                    // None and InEncoding they are dropped.
                    if (position == XmlDocument.XMLPosition.InTagName)
                    {
                        tagName.Append(ch);
                        continue;
                    }
                    if (((position == XmlDocument.XMLPosition.Between) || (position == XmlDocument.XMLPosition.Comment)) || (position == XmlDocument.XMLPosition.Block))
                    {
                        text.Append(ch);
                        continue;
                    }
                    if (position == XmlDocument.XMLPosition.InName)
                    {
                        attrName.Append(ch);
                    }
                    else if ((position == XmlDocument.XMLPosition.InValue) || (position == XmlDocument.XMLPosition.InValueQuote))
                    {
                        attrValue.Append(ch);
                    }
                }
            }
            catch (FormatException exception)
            {
                // The first-character FormatException is rethrown as is, so callers still see that
                // specific localized message.
                throw exception;
            }
            catch (Exception exception2)
            {
                // Any other failure during parsing is logged with its details through
                // Tools.TrackError. The caller only gets a generic localized "ErrorXML" exception.
                Tools.TrackError("XML Error - " + exception2.ToString());
                throw new Exception(PeldeLia.Languages.Lang.Get("ErrorXML"));
            }
        }

        /// <summary>
        /// Replaces the named entities amp, lt, gt, quot and apos (case-insensitive) and decimal
        /// numeric references. Unknown names are kept as written, for example "&amp;nbsp;", and
        /// reported on the console. Null and empty input is returned unchanged.
        /// </summary>
        private string Decode(string Text)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                HCStringBuilder result = new HCStringBuilder();
                HCStringBuilder entity = new HCStringBuilder();
                bool flag = false;
                for (int i = 0; i < Text.Length; i++)
                {
                    char ch = Text[i];
                    switch (ch)
                    {
                        case '&':
                            // A second '&' before any ';' closes the previous reference as
                            // unterminated. For example, "a&b&lt;" becomes "a&b<": the "&b" is
                            // emitted without a semicolon, and collection restarts for "lt".
                            if (flag)
                            {
                                Console.WriteLine("#Text value not found " + entity);
                                result.Append("&" + entity);
                                entity.Length = 0;
                            }
                            flag = true;
                            break;

                        case ';':
                            // A ';' outside a reference is an ordinary character.
                            if (!flag)
                            {
                                result.Append(ch);
                                break;
                            }
                            flag = false;
                            switch (entity.ToString().ToLower())
                            {
                                case "amp":
                                    result.Append("&");
                                    break;

                                case "lt":
                                    result.Append("<");
                                    break;

                                case "gt":
                                    result.Append(">");
                                    break;

                                case "quot":
                                    result.Append("\"");
                                    break;

                                case "apos":
                                    result.Append("'");
                                    break;

                                default:
                                    // "&#65;" becomes 'A' through a decimal conversion.
                                    // Hexadecimal "&#x...;" is not treated specially.
                                    if ((entity.Length > 1) && (entity[0] == '#'))
                                    {
                                        result.Append((char)Tools.ToInt(entity.ToString().Substring(1)));
                                    }
                                    else
                                    {
                                        Console.WriteLine("#Text value not found " + entity);
                                        result.Append("&" + entity.ToString() + ";");
                                    }
                                    break;
                            }
                            entity.Length = 0;
                            break;

                        default:
                            if (!flag)
                            {
                                result.Append(ch);
                            }
                            else
                            {
                                entity.Append(ch);
                            }
                            break;
                    }
                }
                // Handles a reference still open at the end of the text, so "x&amp" becomes
                // "x&amp" again rather than losing its tail.
                if (flag)
                {
                    Console.WriteLine("#Text value not found " + entity);
                    result.Append("&" + entity);
                    entity.Length = 0;
                }
                return result.ToString();
            }
            return Text;
        }

        // Nested Types
        private enum XMLPosition
        {
            /// <summary>
            /// Content between tags, collected into the text buffer until the next '&lt;'.
            /// </summary>
            Between = 6,
            Block = 9,
            Comment = 8,
            /// <summary>
            /// Skip-to-'&gt;' state, used both for &lt;?...?&gt; declarations and for the rest of a
            /// self-closing tag after its '/'.
            /// </summary>
            InEncoding = 7,
            InName = 3,
            InTag = 2,
            InTagName = 1,
            InValue = 4,
            InValueQuote = 5,
            None = 0
        }
    }

    /// <summary>
    /// Tree node used for elements, text and comments. Children form a doubly linked sibling list
    /// with first and last pointers. Text and comment nodes are ordinary nodes named "#Text" or
    /// "#Comment", and only the two-argument constructor sets their flags.
    /// </summary>
    public class XmlNode
    {
        // Fields
        private XmlNode MyFirstChild;

        private XmlNode MyLastChild;

        private XmlNode MyNextSibling;

        private XmlNode MyParentNode;

        private XmlNode MyPreviousSibling;

        private string MyName;
        private string MyValue;

        private bool MyIsText;
        private bool MyIsComment;

        private Dictionary<string, XmlAttribute> MyAttributes;

        /// <summary>
        /// Element constructor. Value stays null and both the IsText and IsComment flags stay
        /// false, even if NewName is "#Text".
        /// </summary>
        public XmlNode(string NewName)
        {
            MyName = NewName;
        }

        /// <summary>
        /// The flags come from an exact, case-sensitive name match. Any other name gives an element
        /// that carries a value.
        /// </summary>
        public XmlNode(string NewName, string NewValue)
        {
            MyName = NewName;
            MyValue = NewValue;
            MyIsText = MyName == "#Text";
            MyIsComment = MyName == "#Comment";
        }

        /// <summary>
        /// Dictionary keys are lowercased, so lookups ignore case, while the stored XmlAttribute
        /// keeps the name as written for output. If a name repeats, the first occurrence wins and
        /// later ones are ignored. The dictionary is created lazily, so HasAttributes is false
        /// until the first call.
        /// </summary>
        public void AddAttribute(string Name, string Value)
        {
            XmlAttribute attribute = new XmlAttribute(Name, Value);
            if (MyAttributes == null)
            {
                MyAttributes = new Dictionary<string, XmlAttribute>();
            }
            Name = Name.ToLower();
            if (!MyAttributes.ContainsKey(Name))
            {
                MyAttributes.Add(Name, attribute);
            }
        }

        public void AppendChild(XmlNode NewNode)
        {
            // Fires only when an element arrives and the existing children are all text or
            // comments. The child list is emptied and rebuilt from the old chain, re-appending
            // everything except text. For example, children [whitespace, comment, whitespace]
            // followed by element b become [comment, b]. Re-appended comments cannot fire this
            // branch again.
            if (!NewNode.IsText && !NewNode.IsComment && MyFirstChild != null && !HasChildren)
            {
                // The text gathered before the first element child is dropped. Comments stay.
                XmlNode Node = MyFirstChild;
                MyFirstChild = null;
                MyLastChild = null;
                while (Node != null)
                {
                    XmlNode Next = Node.NextSibling;
                    if (!Node.IsText) AppendChild(Node);
                    Node = Next;
                }
            }
            // First child: the node is both first and last, and has no siblings.
            if (MyFirstChild == null)
            {
                MyFirstChild = NewNode;
                MyLastChild = NewNode;
                NewNode.SetPosition(null, this, null);
            }
            else
            {
                // The old last child keeps its previous link and gains NewNode as its next
                // sibling. NewNode then points back to it, and the last pointer advances.
                MyLastChild.SetPosition(MyLastChild.PreviousSibling, this, NewNode);
                NewNode.SetPosition(MyLastChild, this, null);
                MyLastChild = NewNode;
            }
        }

        /// <summary>
        /// Only 12-character strings are examined. The last two characters are a check pair, and
        /// shift is check[1] minus 'A'. Each of the first ten characters is moved back by
        /// shift*shift + 7*i and brought into the A-Z range by adding 26 while negative. For
        /// example, with shift 0, 'C' stays 'C' at i=0 and becomes 'V' at i=1.
        /// </summary>
        public static bool XmlNamespace(string TagName, bool AnyVersion, ref int Level)
        {
            if ((!string.IsNullOrEmpty(TagName)) && (TagName.Length == 12))
            {
                string check = TagName.Substring(10, 2);
                int shift = check[1] - 65;
                string decoded = "";
                string body = TagName.Substring(0, 10);
                for (int i = 0; i < body.Length; i++)
                {
                    int n = (body[i] - 65) - (shift * shift) - (i * 7);
                    for (; n < 0; n = n + 26)
                    {
                    }
                    decoded = decoded + ((char)(n + 65)).ToString();
                }
                // Tools.Namespace is set to true on every path, whatever the result.
                Tools.Namespace = true;
                // A mismatch against Keyboard.F17 of the decoded text logs an error, waits 100 ms,
                // calls SystemInformation.DoEvents and returns false. Level is left untouched.
                if (Keyboard.F17(decoded) != check)
                {
                    Tools.TrackError(MouseCache.E8 + "CD,");
                    System.Threading.Thread.Sleep(100);
                    SystemInformation.DoEvents();
                    return false;
                }
                else
                {
                    // Two numbers are read from the decoded text: positions 2-3 are converted as
                    // one value, position 4 as another.
                    int level = Convert.ToInt32(Keyboard.F19(decoded.Substring(2, 2)));
                    int major = Convert.ToInt32(Keyboard.F19(decoded.Substring(4, 1)));
                    // The first value must lie in 1..14. Unless AnyVersion is true, the second
                    // must equal Tools.Version.Major. Only when both hold is Level assigned and
                    // true returned.
                    if (level < 1 || level > 14 || (!AnyVersion && major != Tools.Version.Major))
                    {
                        Tools.TrackError(MouseCache.E8 + "Version,");
                        System.Threading.Thread.Sleep(100);
                        SystemInformation.DoEvents();
                        return false;
                    }
                    Level = level;
                    return true;
                }
            }
            else
            {
                Tools.Namespace = true;
                // In this branch the length test has already failed, so the result is always false
                // and Level is unchanged.
                return ((!string.IsNullOrEmpty(TagName)) && (TagName.Length == 12));
            }
        }

        public override string ToString()
        {
            // Debug form such as "[item]". Attributes and children are not shown.
            return "[" + Name + "]";
        }

        /// <summary>
        /// Step is the indentation depth in tabs, and each level of children adds one. For example,
        /// an element b holding only the text "x" at Step 1 is written as a tab, then
        /// &lt;b&gt;x&lt;/b&gt;, then CRLF. An element holding only a comment at Step 0 puts the
        /// comment on its own tab-indented line.
        /// </summary>
        public string ToXML(int Step)
        {
            // Text is written without indentation or a line break, so it runs inline between its
            // parent's tags.
            if (MyIsText) return Tools.XmlEncode(MyValue);
            if (MyIsComment)
            {
                HCStringBuilder s = new HCStringBuilder();
                for (int i = 0; i < Step; i++) s.Append("\t");
                // The comment value is encoded with Tools.XmlEncode, and Decode reverses that when
                // the document is parsed again.
                s.Append("<!--" + Tools.XmlEncode(MyValue) + "-->\r\n");
                return s.ToString();
            }
            else
            {
                HCStringBuilder s = new HCStringBuilder();
                for (int i = 0; i < Step; i++) s.Append("\t");
                s.Append("<" + Name ?? "");
                if (MyAttributes != null)
                {
                    foreach (KeyValuePair<string, XmlAttribute> pair in MyAttributes)
                    {
                        s.Append(" ");
                        s.Append(pair.Value.ToXML());
                    }
                }
                // Elements with no children, including those with attributes only, are written in
                // self-closing form "<name />".
                if (MyFirstChild == null)
                {
                    s.Append(" />\r\n");
                }
                else
                {
                    s.Append(">");
                    // When the first child is text, the content and closing tag stay on the same
                    // line as the opening tag. Otherwise each child starts on its own line, and
                    // the closing tag is re-indented to Step.
                    if (MyFirstChild == null || !MyFirstChild.IsText) s.Append("\r\n");
                    for (XmlNode child = MyFirstChild; child != null; child = child.NextSibling) s.Append(child.ToXML(Step + 1));
                    if (MyFirstChild == null || !MyFirstChild.IsText) for (int c = 0; c < Step; c++) s.Append("\t");
                    s.Append("</" + Name + ">\r\n");
                }
                return s.ToString();
            }
        }

        // Properties
        public XmlNode FirstChild
        {
            get
            {
                return this.MyFirstChild;
            }
        }

        public bool HasAttributes
        {
            get
            {
                // Becomes true at the first AddAttribute call and never goes back, because
                // attributes are never removed.
                return (this.MyAttributes != null);
            }
        }

        /// <summary>
        /// Counts only element children, so an element holding just text or comments reports false.
        /// Each call scans the child list. AddText, AddBlock and AppendChild use this to decide
        /// whether text is kept or dropped.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                for (XmlNode node = this.MyFirstChild; node != null; node = node.NextSibling)
                {
                    if ((!node.IsText) && (!node.IsComment))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Concatenates only direct "#Text" children. Text inside nested elements is not included.
        /// </summary>
        public string InnerText
        {
            get
            {
                HCStringBuilder b = new HCStringBuilder();
                for (XmlNode node = this.MyFirstChild; node != null; node = node.NextSibling)
                {
                    if (node.IsText)
                    {
                        b.Append(node.Value);
                    }
                }
                return b.ToString();
            }
        }

        public bool IsComment
        {
            get
            {
                return this.MyIsComment;
            }
        }

        public bool IsText
        {
            get
            {
                return MyIsText;
            }
        }

        public XmlNode LastChild
        {
            get
            {
                return this.MyLastChild;
            }
        }

        public string Name
        {
            get
            {
                return this.MyName;
            }
        }

        public XmlNode NextSibling
        {
            get
            {
                return this.MyNextSibling;
            }
        }

        /// <summary>
        /// Follows the DOM nodeType codes: 3 for text, 8 for comment, 9 for document, 1 for
        /// element. A node with no parent, such as the root element, reports 9.
        /// </summary>
        public int NodeType
        {
            get
            {
                if (this.IsText)
                {
                    return 3;
                }
                if (this.IsComment)
                {
                    return 8;
                }
                if (this.MyParentNode == null)
                {
                    return 9;
                }
                return 1;
            }
        }

        public XmlNode ParentNode
        {
            get
            {
                return this.MyParentNode;
            }
        }

        public XmlNode PreviousSibling
        {
            get
            {
                return this.MyPreviousSibling;
            }
        }

        public string Value
        {
            get
            {
                return this.MyValue;
            }
        }

        /// <summary>
        /// Lookup is case-insensitive because keys are lowercased, so node["ID"] finds an attribute
        /// written as id. Returns null when the attribute is absent.
        /// </summary>
        public XmlAttribute this[string Name]
        {
            get
            {
                Name = Name.ToLower();
                if ((this.MyAttributes != null) && (this.MyAttributes.ContainsKey(Name)))
                {
                    return this.MyAttributes[Name];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns a new list on each call, empty when the node has no attributes. Changing the
        /// list does not affect the node.
        /// </summary>
        public List<XmlAttribute> GetAttributes()
        {
            List<XmlAttribute> l = new List<XmlAttribute>();
            if (this.MyAttributes != null)
            {
                foreach (KeyValuePair<string, XmlAttribute> pair in MyAttributes)
                {
                    l.Add(pair.Value);
                }
            }
            return l;
        }

        /// <summary>
        /// Overwrites all three links at once. AppendChild calls this on both the old last child
        /// and the new node, so the forward and backward sibling links stay consistent.
        /// </summary>
        protected internal void SetPosition(XmlNode NewPrevious, XmlNode NewParent, XmlNode NewNext)
        {
            this.MyPreviousSibling = NewPrevious;
            this.MyNextSibling = NewNext;
            this.MyParentNode = NewParent;
        }
    }
}
