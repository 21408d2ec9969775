/*
 * Exception whose message joins name and description as "name : description".
 */
using System;

namespace DalbeVan
{
    public class QSPRException : System.Exception
    {
        public QSPRException(string name, string description)
            : base(name + " : " + description) { }
    }
}
