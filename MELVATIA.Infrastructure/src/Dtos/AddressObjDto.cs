/*
 * Location fields of an address: city, district id and optional coordinates, all nullable.
 */
namespace MELVATIA.Infrastructure.Dtos;

public class AddressObjDto
{
    public string? City { get; set; }
    public int? GoverningDistrictId { get; set; }
    public decimal? Latitude { get; set; }
    public decimal? Longitude { get; set; }
}
