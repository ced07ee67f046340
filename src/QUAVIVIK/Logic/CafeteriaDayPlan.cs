/*
 * One cafeteria day: its date and the dishes served then.
 */
using System;
using System.Collections.Generic;

namespace QUAVIVIK.Logic
{
    public class CafeteriaDayPlan
    {
        public DateTime Date { get; set; }
        public List<CafeteriaDish> Dishes { get; set; }
    }
}
