/*
 * Attribute holding a display description that Extensions reads to label file-dialog filters.
 */
using System;

namespace DataAccessLayer
{
    public class ExplanatoryAttribute : Attribute
    {
        public string Explanatory;

        public ExplanatoryAttribute(string explanatory)
        {
            Explanatory = explanatory;
        }
    }
}
