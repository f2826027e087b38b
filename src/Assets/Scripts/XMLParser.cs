/*
 * Reads a narrow markup format into attribute tables. It removes the <?xml ?> header, reads the
 * "system" element's attributes, then cuts the string down to the system element's inner text. It
 * then reads and removes "body" elements one at a time until none remain. The result lists the
 * system attributes first, followed by one table per body. Each step finds tags from the start of
 * the string, so the removals must happen in this order.
 */
using UnityEngine;
using System.Collections;

class XMLParser{

    public XMLParser()
    {

    }

    public Hashtable[] ParseString(string aXMLString)
    {

        System.Collections.ArrayList attributeCollections = new System.Collections.ArrayList();

        aXMLString = RemoveXMLHeaderTag(aXMLString);

        // If no system element matches, null is stored as the first array entry.
        Hashtable currentElementAttributes = GetElementAttributes(aXMLString, "system");

        attributeCollections.Add(currentElementAttributes);

        aXMLString = RemoveSystemTag(aXMLString);


        currentElementAttributes = GetElementAttributes(aXMLString, "body");

        while (currentElementAttributes != null)
        {
            attributeCollections.Add(currentElementAttributes);
            aXMLString = RemoveBodyTag(aXMLString);

            currentElementAttributes = GetElementAttributes(aXMLString, "body");
        }



        return (Hashtable[])attributeCollections.ToArray(typeof(Hashtable));



    }

    private Hashtable GetElementAttributes(string aXMLString, string aElementName)
    {

        int startIndex = aXMLString.IndexOf("<" + aElementName + " ");
        // This is the first '>' anywhere in the string, so the element must be the first tag. That
        // is why the header and already-read bodies are removed before each lookup.
        int endIndex = aXMLString.IndexOf(">");

        // not an error'n element, just means all the system atttributes are read and now its onto the body
        if((startIndex > -1) && (endIndex > startIndex))
        {

            Hashtable attributes = new Hashtable();

            // "startIndex + 2 + aElementName.Length" >> because we're adding <name_ size we get 1 / 2 / 3 ... 
            int startOfAttributes = startIndex + 2 + aElementName.Length;
            
            // len = end - start location.
            int length = endIndex - startOfAttributes;

            string attributeString = aXMLString.Substring(startOfAttributes, length);

            attributeString = attributeString.TrimEnd('/').Trim();

            // Attributes are split on single spaces and then on '=', so values must contain
            // neither. Each value must carry one quote character on each side, which is removed
            // below.
            string[] attributesArray = attributeString.Split(" "[0]);

            for (int i = 0; i < attributesArray.Length; i++)
            {

                string currentAttribute = attributesArray[i];

                if (currentAttribute != "/" && currentAttribute != "")
                {

                    // Get Name
                    string[] currentAttributeData = currentAttribute.Split("="[0]);


                    // A repeated name overwrites the earlier value through the indexer, instead of
                    // throwing as Add would.
                    string name = currentAttributeData[0];
                    string value = currentAttributeData[1];


                    // remove speech

                    attributes[name] = value.Substring(1, value.Length - 2);
                }



            }


            return attributes;

        }


        return null;

    }


    private string RemoveBodyTag(string aXMLString)
    {

        int startIndex = aXMLString.IndexOf("<body ");
        int endIndex = aXMLString.IndexOf(">");
        int closeIndex = aXMLString.IndexOf("</body>");

        // If the opening tag is not self-closed and a "</body>" follows, the cut moves to that
        // closing tag's final '>' at closeIndex + 6.
        if (endIndex > 0 && aXMLString[endIndex - 1] != '/' && closeIndex > endIndex)
        {
            endIndex = closeIndex + 6;
        }

        if ((startIndex > -1) && (endIndex > startIndex))
        {
            endIndex = endIndex + 1;
            aXMLString = aXMLString.Substring(endIndex);
        }

        return aXMLString;
    }

    private string RemoveSystemTag(string aXMLString)
    {

        // This keeps only the text between the end of the system opening tag and "</system>", so
        // the body elements become the leading tags.
        int startIndex = aXMLString.IndexOf(">");
        int endIndex = aXMLString.IndexOf("</system>");

        if ((startIndex > -1) && (endIndex > startIndex))
        {

            startIndex = startIndex + 1;
            int length = endIndex - startIndex;

            aXMLString = aXMLString.Substring(startIndex, length);
        }

        return aXMLString;
    }


    private string RemoveXMLHeaderTag(string aXMLString)
    {

        // Everything up to and including "?>" is dropped, together with any text before the
        // header.
        int startIndex = aXMLString.IndexOf("<?xml");
        int endIndex = aXMLString.IndexOf("?>");

        if ((startIndex > -1) && (endIndex > startIndex))
        {

            endIndex = endIndex + 2;
            aXMLString = aXMLString.Substring(endIndex);
        }

        return aXMLString;
    }


}
