namespace ZendaZa_WCDMA
{
    // What BriveDor's CMW500 driver calls on the ACLR results: an empty instance, then one sized for the
    // measured UTRA and E-UTRA offsets.
    public partial class AclrResults
    {
        public AclrResults() : this(0, 0)
        {
        }

        public AclrResults AclrResultsInitialize(int totalUtraOffsetFrequencies, int totalEutraOffsetFrequencies)
        {
            return new AclrResults(totalUtraOffsetFrequencies, totalEutraOffsetFrequencies);
        }
    }
}
