/*
 * Keeps an array of T in one string property of a content object, which the subclass names through
 * DataProperty. Save serializes the array with DataContractSerializer and stores it as Base64
 * text, Load reverses both steps, and Delete clears the property.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Xml.Serialization;
using CYVIVEX.Content;
using CYVIVEX.Kernel;

namespace CYVIVEX.Module.HotSpotting.Module
{
    public abstract class BaseHotSpotting<T>
    {
        #region Abstract
        protected abstract string DataProperty { get; }
        #endregion Abstract

        #region Public
        /// <summary>
        /// Returns null when content is null, when the property cannot be read as a string, when
        /// the value is null or decodes to no bytes, or when deserialization fails.
        /// </summary>
        public virtual T[] Load(ContentClass content)
        {
            T[] data = null;
            if (content != null)
            {
                string xmlString;
                if (content.TryGetValue<string>(DataProperty, out xmlString))
                {
                    if (xmlString != null)
                    {
                        var documentByte = Convert.FromBase64String(xmlString);

                        if (documentByte != null && documentByte.Length > 0)
                        {
                            try
                            {
                                var serializer = new DataContractSerializer(typeof(T[]));

                                using (var memStream = new MemoryStream(documentByte))
                                {
                                    data = serializer.ReadObject(memStream) as T[];
                                }
                            }
                            catch
                            {
                                data = null;
                            }
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Writes only when the property can already be read as a string. Returns true after
        /// storing, and false when the property is unreadable or serialization fails; such a
        /// failure is swallowed.
        /// </summary>
        public bool Save(ContentClass content, T[] data)
        {
            byte[] documentByte = null;
            if (content != null)
            {
                string documentString;
                if (content.TryGetValue<string>(DataProperty, out documentString))
                {
                    try
                    {
                        var serializer = new DataContractSerializer(typeof(T[]));

                        using (MemoryStream outMemoryStream = new MemoryStream())
                        {
                            serializer.WriteObject(outMemoryStream, data);
                            documentByte = outMemoryStream.ToArray();
                        }

                        content.TrySetValue<string>(DataProperty, Convert.ToBase64String(documentByte));
                        return true;
                    }
                    catch
                    {
                    }
                }
            }

            return false;
        }

        public void Delete(ContentClass content)
        {
            if (content != null)
            {
                // Clears the value by storing an empty string rather than removing the property;
                // Load then decodes it to zero bytes and returns null.
                content.TrySetValue<string>(DataProperty, string.Empty);
            }
        }

        #endregion Public
    }
}
