/*
 * Pairs a list of articles with a total page count.
 */
using System.Collections.Generic;

namespace Talritia.Baozou
{
    public class Root
    {
        public int total_pages { get; set; }
        public List<Article> articles { get; set; }
    }
}
