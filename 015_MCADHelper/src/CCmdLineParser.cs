/*
 * Turns command-line arguments into a table of key/value pairs and reads them back as strings,
 * numbers, booleans, colors or positions, with a default supplied by the caller. The constructor
 * pairs each argument with the one after it. Every typed getter goes through GetFeatureValue and
 * StrToValue, so a missing or empty value is replaced by the default before conversion.
 * GetCommandLine and GetFeaturesList render the stored pairs for the log and mask any -spwd value
 * with asterisks.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Globalization;

namespace MCADHelper
{
    public class CCmdLineParser
    {
        public class CFeaturePair
        {
            string m_sFeature;
            string m_sValue;
        }

        /// <summary>
        /// Keys are matched case-sensitively, and enumerating the table does not follow the order
        /// in which the arguments were given.
        /// </summary>
        Hashtable m_ArgsList;

        public CCmdLineParser(string[] cmdArgs)
        {
            int nPos;

            m_ArgsList = new Hashtable();

            // Starts at index 1 because the array from Environment.GetCommandLineArgs, as the
            // caller passes it, has the program path at index 0. With an odd count the last key
            // has no value, so the indexer throws and that key is dropped. A repeated key makes
            // Add throw, so the first value is kept: '-copies 2 -copies 3' gives 2.
            for (nPos = 1; nPos < cmdArgs.Length; nPos += 2)
            {
                try
                {
                    m_ArgsList.Add(cmdArgs[nPos], cmdArgs[nPos + 1]);
                }
                catch (Exception e)
                {
                    //We do not add  value to cmd. args list and leave default value
                }
            }
        }

        static public string StrToValue(string str, string sDefault)
        {
            // A null value takes the default, and so does an empty one, though the default may
            // itself be empty. A null value with a null default returns null.
            if (str == null)
            {
                str = sDefault;
            }

            if (str == null)
            {
                return null;
            }

            if (str.Length == 0)
            {
                str = sDefault;
            }

            return str;
        }

        public string GetFeatureValue(string sFeature, string sDefault)
        {
            string sValue = null;

            try
            {
                sValue = (string)m_ArgsList[sFeature];
            }
            catch (Exception e)
            {
            }
            return StrToValue(sValue, sDefault);
        }

        public double GetDoubleFeatureValue(string sFeature, double dDefault)
        {
            string sValue;

            // The default is formatted with the current culture and commas become dots, so a
            // default of 2.5 written as '2,5' still parses as 2.5 under the invariant culture. If
            // parsing fails, d stays 0, not the default.
            sValue = GetFeatureValue(sFeature, dDefault.ToString()).Replace(',', '.');

            double d;
            Double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d);

            return d; 
        }

        public int GetIntegerFeatureValue(string sFeature, int nDefault)
        {
            return Convert.ToInt32(GetFeatureValue(sFeature, nDefault.ToString()));
        }

        public bool GetBooleanFeatureValue(string sFeature, bool nDefault)
        {
            // The default maps to -1 or 0, and any nonzero integer reads as true, so '1' and '-1'
            // both give true.
            return Convert.ToBoolean(GetIntegerFeatureValue(sFeature, nDefault ==true?-1:0));
        }

        public Color GetColorFeatureValue(string sFeature, Color nDefault)
        {
            return Color.FromArgb(Convert.ToInt32(GetFeatureValue(sFeature, nDefault.ToArgb().ToString())));
        }

        static public Position StrToPosition(string sVal)
        {
            Position cPosVal = Position.left;
            string sLowVal;
            sLowVal = sVal.ToLower();

            switch (sLowVal)
            {
                case "left":
                    cPosVal = Position.left;
                    break;
                case "top":
                    cPosVal = Position.top;
                    break;
                case "right":
                    cPosVal = Position.right;
                    break;
                case "bottom":
                    cPosVal = Position.bottom;
                    break;
                default:
                case "center":
                    cPosVal = Position.center;
                    break;
            }
            return cPosVal;
        }

        public Position GetPositionFeatureValue(string sFeature, string sDefault)
        {
            return StrToPosition(GetFeatureValue(sFeature, sDefault));
        }

        public string GetCommandLine()
        {
            string sCmdLine;

            sCmdLine = "";

            foreach (DictionaryEntry kvp in m_ArgsList)
            {
                if (kvp.Key.ToString().ToLower() == "-spwd")
                {
                    sCmdLine += "'" + kvp.Key + "' '";
                    for (int nPos = kvp.Value.ToString().Length; nPos > 0; nPos--)
                    {
                        sCmdLine += "*";
                    }
                    sCmdLine += "' ";
                }
                else
                {
                    sCmdLine += "'" + kvp.Key + "' '" + kvp.Value + "' ";
                }
            }
            
            return sCmdLine;
        }

        public string GetFeaturesList()
        {
            string sCmdLine;

            sCmdLine = "";

            foreach (DictionaryEntry kvp in m_ArgsList)
            {
                if (kvp.Key.ToString().ToLower() == "-spwd")
                {
                    sCmdLine += kvp.Key + " '" + new string('*', kvp.Value.ToString().Length) + "'<br>" + "\r\n";
                }
                else
                {
                    sCmdLine += kvp.Key + " '" + kvp.Value + "'<br>" + "\r\n";
                }
            }

            return sCmdLine;
        }
    }
}
