/*
 * Declares network helpers: a web request returning text, a time offset, opening a browser, size
 * checks with optional headers, and screen hits.
 */
using System;
using System.Collections.Generic;

namespace ZendaZa
{
    public interface INet
    {
        string WebRequest(string url);
        TimeSpan NistTimeOffset();
        void Browser(string url);
        long CheckSize(string url);
        long CheckSize(string url, SortedList<string, string> headers);
        void WebHit(string screen);
    }
}
