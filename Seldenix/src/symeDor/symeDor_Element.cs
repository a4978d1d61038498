/*
 * Models one node of an XML-like tree: a name that may carry attribute text after its first space,
 * a single text value and an ordered list of child nodes. Write_to_file prints a node and its
 * children, with two more spaces of indent for each level. Read_from_file rebuilds a node's value
 * and children from a reader positioned just after the node's opening tag, recursing for each
 * child until it meets the matching closing tag. find_subelement walks slash-separated name paths,
 * and the set_value and to* pairs store every value as text and convert it on access.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace symeDor
{
    public class symeDor_Element
    {
        public string Name;
        /// <summary>
        /// Typed values enter through set_value and come back through toint, tolong, tobool,
        /// toDateTime or tostring.
        /// </summary>
        private string Value;    // assume just one value per element

        /// <summary>
        /// Children are written, and added when read, in list order.
        /// </summary>
        public List<symeDor_Element> sub_elements;    // extra elements

        public symeDor_Element()
        {
            Name      = "";
            Value     = "";
            sub_elements = new List<symeDor_Element>();

        }

        public symeDor_Element( string newName, string newValue)
        {
            Name   = newName;
            this.set_value( newValue);
            sub_elements = new List<symeDor_Element>();
        }

        public symeDor_Element( string newName, int newValue)
        {
            Name  = newName;
            this.set_value( newValue);
            sub_elements = new List<symeDor_Element>();
        }

        public symeDor_Element( string newName, long newValue)
        {
            Name  = newName;
            this.set_value( newValue);
            sub_elements = new List<symeDor_Element>();
        }

        public symeDor_Element( string newName, bool newValue)
        {
            Name  = newName;
            this.set_value( newValue);
            sub_elements = new List<symeDor_Element>();
        }

        public symeDor_Element( string newName)
            {
            Name  = newName;
            Value = "";
            sub_elements = new List<symeDor_Element>();
            }

        /// <summary>
        /// Shares the same child list object as from instead of copying it, so a child added to
        /// either node shows up in both.
        /// </summary>
        public symeDor_Element( symeDor_Element from)
        {
             Name = from.Name;
             Value = from.Value;
             sub_elements = from.sub_elements;
        }

        /// <summary>
        /// Same sharing as the copying constructor: after the call both nodes hold one child list.
        /// </summary>
        public void CopyFrom( symeDor_Element from)
        {
            Name = from.Name;
            Value = from.Value;
            sub_elements = from.sub_elements;
        }

        /// <summary>
        /// Getting by path is find_subelement, so an absent path yields null.
        /// </summary>
        public symeDor_Element this[string index]
        {
            get { return find_subelement(index); }
            set {find_subelement(index);}
        }

        /// <summary>
        /// Splits off the first path segment. If that segment names this node itself, the rest of
        /// the path is searched from here; otherwise the first direct child with that name
        /// continues the search. Names are compared whole and case-insensitively, attribute text
        /// included. Example: on a node named "profile", the path profile/section name="A" matches
        /// the node itself, then its child named section name="A".
        /// </summary>
        public symeDor_Element find_subelement(string index)
        {
            string seekname;
            if (index.IndexOf('/') > -1)
            {
                seekname = index.Substring(0, index.IndexOf("/"));
                index = index.Substring(seekname.Length+1);
            }
            else
            {
                seekname = index;
                index = "";
            }

            if (Name.ToLower() == seekname.ToLower())
            {
                if (index != "") { return find_subelement(index); }
                return this;
            }
            // Only direct children are searched, and the first match wins when names repeat.
            foreach (symeDor_Element seek in sub_elements)
            {
                if (seek.Name.ToLower() == seekname.ToLower())
                {
                    if (index != "") { return seek.find_subelement(index); }
                    return seek;
                }
            }

            // Null when neither this node nor any direct child carries the segment's name.
            return null;
        }

        // add a sub element
        public void Add(symeDor_Element addthis)
        {
            sub_elements.Add(addthis);
        }

        /// <summary>
        /// Writes one node per line, preceded by indent spaces. The opening tag carries the full
        /// name with its attribute text, while the closing tag uses only the part before the first
        /// space.
        /// </summary>
        public void Write_to_file(TextWriter outfile, int indent)
        {
            string outstr = "";
            int ipos;
            string outname;
            for (ipos = 0; ipos < indent; ipos++) { outstr += " "; }
            // remove extra data from the name

            if (Name.IndexOf(" ") < 0) { outname = Name; }
            else { outname = Name.Substring(0, Name.IndexOf(" ")); }
            // check for subelements
            if (sub_elements.Count > 0)
            {
                // A nameless node with children, such as a fresh root, writes no tags of its own,
                // only its children indented two more.
                if (Name != "") outfile.WriteLine(outstr + "<" + Name + ">");
                foreach (symeDor_Element seek in sub_elements)
                {
                    seek.Write_to_file(outfile, indent + 2);
                }
                if (Name != "") outfile.WriteLine(outstr + "</" + outname + ">");
                return;
            }
            // A leaf goes on one line with its value HTML-encoded, so < and & in the text become
            // entities and Read_from_file decodes them; for example a node named entry name="Port"
            // holding 25 writes <entry name="Port">25</entry>.
            outfile.WriteLine(outstr + "<" + Name + ">" + Globals.HtmlEncode( Value) + "</" + outname + ">");

        }

        /// <summary>
        /// Expects this node's opening tag to be consumed already. Each pass reads text up to the
        /// next '&lt;' as the value, then tag text up to '&gt;'. Any tag other than this node's
        /// closing tag starts a child that reads its own contents. Returns false as soon as the
        /// reader ends before the close; children read before that stay attached.
        /// </summary>
        public bool Read_from_file(TextReader infile)
        {
            int thisch;            // for reading
            char chtype;
            string elementstr;     // the actual read element
            string element;        // for "< /blaat />" checks
            string closeelement;   // the tag as read, for "< /blaat >" checks
            string thisname;       // own name without extra data

            bool elementclose;
            do
                {

                // read data, again!
                elementstr = "";
                elementclose = true;
                do
                    {
                    thisch = infile.Read();
                    if (thisch < 0) 
                        {
                        return false;
                        }
                    chtype = (char)thisch;
                    if (chtype != '<') { elementstr += chtype.ToString(); continue; }
                    elementclose = false;
                    } while (elementclose == true);

                elementstr.Replace( "\r", "");
                elementstr.Replace( "\n", "");
                    
                // Trim drops the newline and indent that Write_to_file puts before each tag.
                elementstr = elementstr.Trim();

                // wait for "<", read to ">"
                closeelement = "";
                elementclose = true;
                do
                    {
                    thisch = infile.Read();
                    if (thisch < 0) return false;
                    chtype = (char)thisch;
                    if (chtype != '>') { closeelement += chtype.ToString(); continue; }
                    elementclose = false;
                    } while (elementclose == true);

                // clean up data

                closeelement = closeelement.Trim();

                // Value is reassigned on every pass, so a node with children keeps only the text
                // just before its closing tag.
                Value = Globals.HtmlDecode( elementstr);

                // Only the tag word before the first space is compared, so attribute text does not
                // affect finding the close.
                if ( closeelement.IndexOf(" ") < 0) {element = closeelement;}
                else {element = closeelement.Substring( 0, closeelement.IndexOf(" "));}
                       
                if ( this.Name.IndexOf(" ") < 0) {thisname = this.Name;}
                else {thisname = this.Name.Substring( 0, this.Name.IndexOf(" "));}

                // check if this element is the closing element
                // if not, add Subelement
                if (element.ToLower() != "/" + thisname.ToLower())
                    {
                    // The child is named with the whole tag text, attributes included, which is
                    // the form find_subelement searches for.
                    symeDor_Element temp = new symeDor_Element( closeelement);
                    if (temp.Read_from_file( infile) == false) return false;
                    this.Add(temp);
                    }
                } while (element.ToLower() != "/" + thisname.ToLower());

            return true;
        }

        public int toint()
        {
            // int.Parse throws on text that is not an integer, including the empty value of a
            // fresh node.
            return (int.Parse( this.Value));
        }

        public long tolong()
        {
            return ( long.Parse( this.Value));
        }

        // convert back to usable value
        public bool tobool()
        {
            // Only "false", in any letter case, gives false; empty or any other text reads as
            // true.
            if (Value.ToLower() == "false") { return false; }
            return true;
        }

        public string tostring()
        {
            return Value;
        }

        public DateTime toDateTime()
        {
            // DateTime.Parse here and ToString in set_value both use the current culture.
            return DateTime.Parse( this.Value);
        }

        /// <summary>
        /// Each copy made by the copying constructor still shares its child list with its source,
        /// so only the top level is duplicated into to.
        /// </summary>
        public void copy_all_subelements(ref symeDor_Element to)
        {
            symeDor_Element temp;
            foreach (symeDor_Element seek in sub_elements)
            {
                temp = new symeDor_Element(seek);
                to.Add(temp);
            }
        }

        public void set_value( string newval)
            {
            this.Value = newval;
            }

        public void set_value( int newval)
            {
            this.Value = newval.ToString();
            }

        public void set_value( long newval)
            {
            this.Value = newval.ToString();
            }

        public void set_value( bool newval)
            {
            // Writes exactly "True" or "False", which tobool reads back correctly.
            if ( newval == true) this.Value = "True";
            else this.Value = "False";
            }

        public void set_value( DateTime newval)
            {
            this.Value = newval.ToString();
            }
        }
}
