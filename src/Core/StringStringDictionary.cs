/*
 * Names a string-to-string Dictionary for HttpClient query and header arguments.
 */
using System.Collections.Generic;

namespace SolneZo.Core
{
    public class StringStringDictionary : Dictionary<string, string>
    {
        public StringStringDictionary() {}
    } 
}
