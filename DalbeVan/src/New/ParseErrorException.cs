/*
 * An exception that carries a ParseError built from the test's extended name and the message. Its
 * base is written System.Exception because an unqualified Exception would resolve to
 * DalbeVan.Exception.
 */
using System;

namespace DalbeVan.New
{
    class ParseErrorException : System.Exception
    {
        public ParseError ParseError { get; private set; }
        public ParseErrorException(Test test, string message) : base(message)
        {
            ParseError = new ParseError(test.ExtendedName, message);
        }
    }
}
