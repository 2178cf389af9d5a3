/*
 * Splits one line of semicolon-separated text into fields; semicolons inside double quotes stay
 * part of the field, and the quote characters are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace General
{
    public class CSVHelper
    {
        public static String[] CSVSplitter(String data)
        {
            List<string> tokens = new List<string>();
            bool open = false;

            string part = "";
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == ';' && !open)
                {
                    tokens.Add(part);
                    part = "";
                }
                else if (data[i] == '"')
                {
                    // Each quote flips the state and is not kept, so a;"b;c";d gives the three
                    // fields a, b;c and d.
                    open = !open;
                }
                else
                {
                    part += data[i];
                }
            }
            tokens.Add(part); //one field remains after the in-loop adding.
            return tokens.ToArray();
        }
    }
}
