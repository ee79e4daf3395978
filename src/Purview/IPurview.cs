/*
 * Declares one operation that reads permissions into a DataTable through a given DbHelper.
 */
using System;
using Zenrolor.Codd.Session;
using System.Data;

namespace Zenrolor.Action.Default.Purview
{
    interface IPurview
    {
        DataTable GetPurviews(DbHelper dbhelper);
    }
}
