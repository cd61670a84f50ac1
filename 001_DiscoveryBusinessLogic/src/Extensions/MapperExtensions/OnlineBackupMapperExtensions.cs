/*
 * Converts online-backup data between API DTOs and models: backups both ways, history events and
 * storage usage in one direction only. Each of these has a deferred sequence form. Every
 * conversion returns null for null input. Each sequence form returns an empty sequence for a null
 * input and a null entry for a null element.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto.OnlineBackup;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class OnlineBackupMapperExtensions
{
    /// <summary>
    /// Copies the nine backup fields one to one, so ToDto gives back the same set of fields.
    /// </summary>
    public static OnlineBackupModel? ToModel(this OnlineBackupDto? dto)
    {
        if (dto is null) return null;

        return new OnlineBackupModel
        {
            Id = dto.Id,
            LicenceNumber = dto.LicenceNumber,
            ApplicationName = dto.ApplicationName,
            Title = dto.Title,
            CustomName = dto.CustomName,
            FileName = dto.FileName,
            SoftwareVersion = dto.SoftwareVersion,
            Size = dto.Size,
            CreatedDateTimeUtc = dto.CreatedDateTimeUtc
        };
    }

    public static IEnumerable<OnlineBackupModel> ToModels(this IEnumerable<OnlineBackupDto?>? dtos)
    {
        return dtos?.Select(ToModel) ?? Enumerable.Empty<OnlineBackupModel>();
    }

    /// <summary>
    /// The grid's filter values are not sent.
    /// </summary>
    public static OnlineBackupDto? ToDto(this OnlineBackupModel? model)
    {
        if (model is null) return null;

        // Mirrors ToModel field for field, so a field added to one side must be added here too.
        return new OnlineBackupDto
        {
            Id = model.Id,
            LicenceNumber = model.LicenceNumber,
            ApplicationName = model.ApplicationName,
            Title = model.Title,
            CustomName = model.CustomName,
            FileName = model.FileName,
            SoftwareVersion = model.SoftwareVersion,
            Size = model.Size,
            CreatedDateTimeUtc = model.CreatedDateTimeUtc
        };
    }

    /// <summary>
    /// The event arrives as its number.
    /// </summary>
    public static OnlineBackupHistoryModel? ToModel(this OnlineBackupHistoryDto? dto)
    {
        if (dto is null) return null;

        // The cast does not check the number, so a value with no BackupEvent member is kept as
        // that raw number.
        return new OnlineBackupHistoryModel
        {
            Id = dto.Id,
            LicenceNumber = dto.LicenceNumber,
            ApplicationName = dto.ApplicationName,
            Title = dto.Title,
            CustomName = dto.CustomName,
            BackupEvent = (BackupEvent)dto.BackupEvent,
            EventDateTimeUtc = dto.EventDateTimeUtc
        };
    }

    public static IEnumerable<OnlineBackupHistoryModel> ToModels(this IEnumerable<OnlineBackupHistoryDto?>? dtos)
    {
        return dtos?.Select(ToModel) ?? Enumerable.Empty<OnlineBackupHistoryModel>();
    }

    /// <summary>
    /// Used and total space are copied as they are, with no ratio or unit conversion here.
    /// </summary>
    public static OnlineBackupFileSizeModel? ToModel(this OnlineBackupFileSizeDto? dto)
    {
        if (dto is null) return null;

        return new OnlineBackupFileSizeModel
        {
            LicenceNumber = dto.LicenceNumber,
            ApplicationName = dto.ApplicationName,
            UsedSpace = dto.UsedSpace,
            TotalSpace = dto.TotalSpace
        };
    }

    public static IEnumerable<OnlineBackupFileSizeModel> ToModels(this IEnumerable<OnlineBackupFileSizeDto?>? dtos)
    {
        // Deferred; a null element becomes a null entry.
        return dtos?.Select(ToModel) ?? Enumerable.Empty<OnlineBackupFileSizeModel>();
    }
}
