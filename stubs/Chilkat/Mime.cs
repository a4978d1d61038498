// Stand-in for Chilkat's Mime (the Chilkat component is not served here): one MIME entity
// (with all its headers) built, loaded and written by MimeKit.
using System;
using System.IO;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Mime
    {
        private MimeEntity entity;

        public Mime()
        {
            TextPart empty = new TextPart("plain");
            empty.Text = "";
            entity = empty;
        }

        internal MimeEntity Entity
        {
            get { return entity; }
        }

        /// <summary>
        /// This stub ignores the code and always returns true, whereas Chilkat's UnlockComponent
        /// checks the code and returns false when it does not unlock the component.
        /// </summary>
        public bool UnlockComponent(string unlockCode)
        {
            // MimeKit needs no unlocking.
            return true;
        }

        public string Boundary
        {
            get { return entity.ContentType.Boundary; }
            set { entity.ContentType.Boundary = value; }
        }

        public bool AddHeaderField(string name, string value)
        {
            if (name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                return SetHeaderField(name, value);
            entity.Headers.Add(name, value);
            return true;
        }

        public bool SetHeaderField(string name, string value)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                ContentType ct;
                if (ContentType.TryParse(value, out ct))
                {
                    if (ct.MediaType.Equals("multipart", StringComparison.OrdinalIgnoreCase) && !(entity is Multipart))
                        Replace_entity(new Multipart(ct.MediaSubtype));
                    entity.ContentType.MediaType = ct.MediaType;
                    entity.ContentType.MediaSubtype = ct.MediaSubtype;
                    entity.ContentType.Parameters.Clear();
                    foreach (Parameter param in ct.Parameters)
                        entity.ContentType.Parameters.Add(param.Name, param.Value);
                    return true;
                }
            }
            if (entity.Headers.Contains(name))
                entity.Headers[name] = value;
            else
                entity.Headers.Add(name, value);
            return true;
        }

        /// <summary>The header's value, or null when there is no such header.</summary>
        public string GetHeaderField(string name)
        {
            return entity.Headers[name];
        }

        public bool SetBodyFromPlainText(string text)
        {
            TextPart part = new TextPart("plain");
            part.SetText("utf-8", text);
            part.ContentTransferEncoding = part.GetBestEncoding(EncodingConstraint.SevenBit);
            Replace_entity(part);
            return true;
        }

        public bool AppendPart(Mime part)
        {
            if (!(entity is Multipart))
                Replace_entity(new Multipart("mixed"));
            ((Multipart)entity).Add(part.entity);
            return true;
        }

        /// <summary>Makes this entity a message/rfc822 part that holds the given message.</summary>
        public bool NewMessageRfc822(Mime message)
        {
            MessagePart part = new MessagePart("rfc822");
            using (MemoryStream ms = new MemoryStream())
            {
                message.entity.WriteTo(Format_options(), ms);
                ms.Position = 0;
                part.Message = MimeMessage.Load(ms);
            }
            Replace_entity(part);
            return true;
        }

        public string GetMime()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                entity.WriteTo(Format_options(), ms);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public bool LoadMimeFile(string path)
        {
            try
            {
                entity = MimeEntity.Load(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static FormatOptions Format_options()
        {
            FormatOptions options = FormatOptions.Default.Clone();
            options.NewLineFormat = NewLineFormat.Dos;
            return options;
        }

        // The new entity takes over every header but the Content-* ones, ahead of its own.
        private void Replace_entity(MimeEntity replacement)
        {
            int pos = 0;
            foreach (Header header in entity.Headers)
                if (!header.Field.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    replacement.Headers.Insert(pos++, header.Clone());
            entity = replacement;
        }
    }
}
