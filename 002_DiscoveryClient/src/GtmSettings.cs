/*
 * Mutable holder for one integer and two strings; strings stay null until set.
 */
namespace Discovery.Client
{
    public class GtmSettings
    {
        public int Environment { get; set; }
        public string Auth { get; set; }
        public string Code { get; set; }
    }
}
