namespace Discovery.Dto.Softwares;

/// <summary>
/// A software of the download page with its downloadable versions. Technologie is its kind
/// (desktop, SaaS…), IsAddon tells an add-on from a main software, Shortname is the product
/// designation it is filtered on.
/// </summary>
public class SoftwaresDto
{
    public string? SoftwareLabel { get; set; }
    public string? Shortname { get; set; }
    public string? Technologie { get; set; }
    public bool IsAddon { get; set; }
    public string? ImageFile { get; set; }
    public List<SoftwareVersionDto> DownloadSoftware { get; set; } = new();
}
