namespace ZendaZa
{
    /// <summary>
    /// Where a station stands: region, shop, and its own id and name.
    /// </summary>
    public class StationDescriptor
    {
        public string RegionId { get; private set; }
        public string ShopId { get; private set; }
        public string StationId { get; private set; }
        public string StationName { get; private set; }

        public StationDescriptor(string regionId, string shopId, string stationId, string stationName)
        {
            RegionId = regionId;
            ShopId = shopId;
            StationId = stationId;
            StationName = stationName;
        }
    }
}
