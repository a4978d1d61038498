/*
 * Holds a whole tree of symeDor_Element nodes loaded from or saved to a file or string, and uses
 * it as a settings store. Reading skips to the first tag that is not an XML declaration and names
 * RootElement after it. The element reader then fills in everything up to that tag's close.
 * Writing puts out a UTF-8 declaration and the tree, then closes the writer. Settings sit under a
 * profile node, a section node named section name="..." and an entry node named entry name="..."
 * whose text is the value; getters return a default when any level is absent, and setters create
 * absent levels first.
 */
using System;
using System.IO;
using System.Text;

namespace symeDor
{
    public class symeDor_File
    {
        /// <summary>
        /// Starts nameless and empty; a read gives it the first tag's text as its name.
        /// </summary>
        public symeDor_Element RootElement;

        public symeDor_File()
        {
            RootElement = new symeDor_Element();
        }

        public symeDor_File(string import_from_filename)
        {
            RootElement = new symeDor_Element();
            Read_from_file(import_from_filename);
        }

        /// <summary>
        /// Returns false without touching RootElement when the file does not exist; otherwise it
        /// returns the tree reader's result.
        /// </summary>
        public bool Read_from_file(string filename)
        {
            if (System.IO.File.Exists(filename) == false) { return false; }

            System.IO.StreamReader infile = new System.IO.StreamReader(filename);

            bool bRetVal = Read_from_TextReader( infile );

            infile.Close();
            return bRetVal;
        }

        public bool Read_from_string( string instr)
            {
            System.IO.StringReader infile = new System.IO.StringReader( instr);

            return Read_from_TextReader( infile);
            }
            
        /// <summary>
        /// Scans for '&lt;', reads the tag text up to '&gt;', and repeats while that tag begins
        /// with ?xml. False means the input ended before a root tag was found, or later before the
        /// root closed.
        /// </summary>
        private bool Read_from_TextReader( System.IO.TextReader infile)
            {
            int thisch;
            char chtype;
            string elementstr;
            bool in_tag;

            while (true)
            {
                // Wait for open tag
                thisch = infile.Read();
                if (thisch < 0) return false;
                chtype = (char)thisch;
                if (chtype != '<') { continue; }

                // read element data, leave the close tag dangling on the end of the read line
                elementstr = ""; in_tag = true;
                while (in_tag)
                {
                    thisch = infile.Read();
                    if (thisch < 0) return false;
                    chtype = (char)thisch;
                    if (chtype != '>') { elementstr += chtype.ToString(); continue; }
                    in_tag = false;
                }
                elementstr = elementstr.Trim();
                // skip the xml declaration, the first other tag is the root element
                if (!elementstr.StartsWith("?xml", StringComparison.Ordinal)) break;
            }

            // The root keeps the full tag text, attributes included; its children are then read up
            // to the matching closing tag.
            RootElement.Name = elementstr;

            return RootElement.Read_from_file( infile);
            }

        /// <summary>
        /// Closes the writer it is given, so callers must not write to it afterwards.
        /// </summary>
        private void Write_to_TextWriter( System.IO.TextWriter outfile)
        {
            // StreamWriter writes UTF-8 by default, and the declaration says so.
            outfile.WriteLine("<?xml version = \"1.0\" encoding = \"UTF-8\" standalone = \"yes\" ?>");
            RootElement.Write_to_file(outfile, 0);

            outfile.Close();
            return;
            }

        /// <summary>
        /// StreamWriter on a path creates the file or overwrites an existing one.
        /// </summary>
        public void Write_to_file(string filename)
        {
            System.IO.StreamWriter outfile = new System.IO.StreamWriter(filename);
            Write_to_TextWriter( outfile);
        }

        /// <summary>
        /// The StringBuilder still holds the written text after Write_to_TextWriter closes the
        /// StringWriter, so it can be read here.
        /// </summary>
        public string Convert_to_string()
            {
            StringBuilder tempstr = new StringBuilder();
            StringWriter outfile  = new StringWriter( tempstr);
            Write_to_TextWriter( outfile);

            return tempstr.ToString();
            }

        /// <summary>
        /// Walks profile, then section, then entry by full name, case-insensitively, and returns
        /// null at the first absent level. Because find_subelement also matches the node itself,
        /// "profile" finds either a root named profile or a profile child of a nameless root.
        /// </summary>
        private symeDor_Element ccGetProfileValue(string section, string entry)
        {
            symeDor_Element seek;
            symeDor_Element ReturnElement;
            seek = RootElement.find_subelement("profile");
            if (seek == null) { return null; }
            // The section name sits in quotes inside the node name, matching the tag text the
            // readers store.
            seek = seek.find_subelement("section name=\"" + section + "\"");
            if (seek == null) { return null; }
            ReturnElement = seek.find_subelement("entry name=\"" + entry + "\"");
            return ReturnElement;
        }

        public string ccGetProfileString(string section, string entry, string defaultvalue)
        {
            symeDor_Element seek;

            seek = ccGetProfileValue(section, entry);
            // Any absent level gives defaultvalue; an existing entry gives its text even when that
            // text is empty.
            if (seek == null) { return defaultvalue; }
            return seek.tostring();
        }

        public int ccGetProfileInt(string section, string entry, int defaultvalue)
        {
            symeDor_Element seek;

            seek = ccGetProfileValue(section, entry);
            if (seek == null) { return defaultvalue; }

            // An entry that exists but does not hold an integer throws from int.Parse instead of
            // giving defaultvalue.
            return seek.toint();
        }

        public long ccGetProfileLong( string section, string entry, long defaultvalue)
            {
            symeDor_Element seek;

            seek = ccGetProfileValue( section, entry);
            if ( seek == null) { return defaultvalue;}

            return seek.tolong();
            }

        public bool ccGetProfileBool(string section, string entry, bool defaultvalue)
        {
            symeDor_Element seek;

            seek = ccGetProfileValue(section, entry);
            if (seek == null) { return defaultvalue; }

            // An existing entry reads as true unless its text is "false" in any case.
            return seek.tobool();
        }

        public DateTime ccGetProfileDateTime( string section, string entry, DateTime defaultvalue)
            {
            symeDor_Element Seek;

            Seek = ccGetProfileValue( section, entry);
            if ( Seek == null) { return defaultvalue;}

            return Seek.toDateTime();
            }

        // Make function   -------------------------------------

        private symeDor_Element ccMakeProfileValue( string section, string entry)
            {
            symeDor_Element seek;
            symeDor_Element sseek;
            symeDor_Element ReturnElement;

            // Each level is looked up first and added only when absent, so repeated sets of one
            // entry reuse the same node. Example on a fresh file: SetValue("Mail", "Port", 25)
            // adds profile, then section name="Mail", then entry name="Port" holding 25.
            // Write_to_file then starts profile at two spaces, since the nameless root writes no
            // tags.
            seek = RootElement.find_subelement("profile");
            if (seek == null)
                {
                    // make "profile" element if not found
                seek = new symeDor_Element("profile");
                // Added as a child of the root. After a save and reload the profile node becomes
                // the root itself, which the lookups also accept.
                RootElement.Add(seek);
                }

            sseek = seek.find_subelement("section name=\"" + section + "\"");
            if (sseek == null)
                {
                    // make "section" element if not found
                sseek = new symeDor_Element("section name=\"" + section + "\"");
                seek.Add(sseek);
                }

            ReturnElement = sseek.find_subelement("entry name=\"" + entry + "\"");

            if ( ReturnElement == null)
                {
                    // add element
                ReturnElement = new symeDor_Element("entry name=\"" + entry + "\"");
                sseek.Add( ReturnElement);
                }

            return ReturnElement;
            }

        // functions with control over the conversion method
        public void ccSetProfileValue( string section, string entry, string stringvalue)
            {
            symeDor_Element temp;
            // Because any absent path is created before the value is stored, a following get with
            // the same section and entry finds this value.
            temp = ccMakeProfileValue( section, entry);
            temp.set_value( stringvalue);
            }
                    
        public void ccSetProfileValue(string section, string entry, int intvalue)
            {
            symeDor_Element temp;
            temp = ccMakeProfileValue( section, entry);
            temp.set_value( intvalue);
            }

        public void ccSetProfileValue(string section, string entry, long longvalue)
            {
            symeDor_Element temp;
            temp = ccMakeProfileValue( section, entry);
            temp.set_value( longvalue);
            }

        public void ccSetProfileValue(string section, string entry, bool boolvalue)
            {
            symeDor_Element temp;
            temp = ccMakeProfileValue( section, entry);
            temp.set_value( boolvalue);
            }

        public void ccSetProfileValue(string section, string entry, DateTime value)
            {
            symeDor_Element temp;
            temp = ccMakeProfileValue( section, entry);
            temp.set_value( value);
            }

    // Now with even more implicit set/get

        public void SetValue( string section, string entry, string stringvalue)
            {
            ccSetProfileValue( section, entry, stringvalue);
            }

        public void SetValue( string section, string entry, int intvalue)
            {
            ccSetProfileValue( section, entry, intvalue);
            }

        public void SetValue( string section, string entry, bool boolvalue)
            {
            ccSetProfileValue( section, entry, boolvalue);
            }

        public void SetValue( string section, string entry, DateTime value)
            {
            ccSetProfileValue( section, entry, value);
            }

        /// <summary>
        /// The GetValue and SetValue overloads pick the conversion from the type of the default or
        /// value passed.
        /// </summary>
        public string GetValue( string section, string entry, string defaultval)
            {
            return ccGetProfileString( section, entry, defaultval);
            }


        public int GetValue( string section, string entry, int defaultval)
            {
            return ccGetProfileInt( section, entry, defaultval);
            }

        public bool GetValue( string section, string entry, bool defaultval)
            {
            return ccGetProfileBool( section, entry, defaultval);
            }

        public DateTime GetValue( string section, string entry, DateTime defaultval)
            {
            return ccGetProfileDateTime( section, entry, defaultval);
            }
        }

}
