/*
 * Shapes the station list response: a wrapper holding the stations, and each station's id, name,
 * city, address, region and coordinates.
 */
namespace APP_FENROTIA_SignalR.Model
{
	public class StationResponseDto
	{
		/// <summary>
		/// Starts as an empty list, so a body that omits the stations still leaves a list to
		/// iterate.
		/// </summary>
		public List<StationDto> Stations { get; set; } = new();
	}

	public class StationDto
	{
		public int Id { get; set; }
		public string StationName { get; set; }
		public string Petrolier { get; set; }
		public string City { get; set; }
		public string Address { get; set; }
		public string Region { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}
}
