/*
 * Converts bills in both directions between their DTO shape and the business-logic model, plus one
 * change-payment-mode request. A bill DTO's schedules become bill models that carry the parent
 * bill's number and are flagged as bank schedules. Each of those schedule models takes its due
 * index from the schedule's own number. DTOs hold dates in UTC and models hold them in local time.
 * Each single-item converter returns null for null input, and each sequence converter returns an
 * empty sequence for a null one.
 */
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Bills;
using Discovery.Dto.Bill;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class BillMapperExtension
{
    /// <summary>
    /// Missing article codes and licence numbers become empty arrays, and a missing document link
    /// becomes an empty string, so the model never holds nulls there. The bill itself gets due
    /// index 1. Each schedule is converted with this bill's number, and a null schedule list gives
    /// an empty list.
    /// </summary>
    public static BillModel? ConvertToBillModel(this BillDto dto, bool isSchedule = false)
    {
        if (dto is null)
        {
            return null;
        }

        return new BillModel()
        {
            ArticleCodes = dto.ArticleCodes ?? Array.Empty<string>(),
            AmountAllTaxes = dto.AmountAllTaxes,
            BillSchedules = dto.BillSchedules
                               .ConvertToBillModels(dto.Number)
                               .ToList(),
            DateLocal = dto.DateUtc.ToLocalTime(),
            LicenceNumbers = dto.LicenceNumbers ?? Array.Empty<string>(),
            Number = dto.Number,
            PaymentMode = dto.PaymentMode,
            StatusBill = dto.StatusBill,
            IsBankSchedule = isSchedule,
            DownloadLink = dto.DocumentLink ?? string.Empty,
            HasDownloadLink = dto.IsValidLink,
            DueIndex = 1,
            Typology = dto.Typology
        };
    }

    /// <summary>
    /// Copies only the amount, date and number, so every other field of the DTO keeps its default.
    /// </summary>
    public static BillDto? ConvertToFactureDto(this BillModel model)
    {
        if (model is null)
        {
            return null;
        }

        return new BillDto()
        {
            AmountAllTaxes = model.AmountAllTaxes,
            DateUtc = model.DateLocal.ToUniversalTime(),
            Number = model.Number,
        };
    }

    public static IEnumerable<BillModel> ConvertToBillModels(this IEnumerable<BillDto>? dtos, bool isSchedule = false)
    {
        return dtos?.Select(s => s.ConvertToBillModel(isSchedule)) ?? Enumerable.Empty<BillModel>();
    }

    public static IEnumerable<BillDto> ConvertToFactureDtos(this IEnumerable<BillModel>? models)
    {
        return models?.Select(s => s.ConvertToFactureDto()) ?? Enumerable.Empty<BillDto>();
    }

    /// <summary>
    /// The download link, the bank-schedule flag and the due index are not copied back to the DTO.
    /// </summary>
    public static BillDto? ConvertToBillDto(this BillModel model)
    {
        if (model is null)
        {
            return null;
        }

        return new BillDto()
        {
            ArticleCodes = model.ArticleCodes,
            AmountAllTaxes = model.AmountAllTaxes,
            BillSchedules = model.BillSchedules.ConvertToBillScheduleDtos().ToList(),
            DateUtc = model.DateLocal.ToUniversalTime(),
            LicenceNumbers = model.LicenceNumbers,
            Number = model.Number,
            PaymentMode = model.PaymentMode,
            StatusBill = model.StatusBill,
            Typology = model.Typology
        };
    }

    public static IEnumerable<BillDto> ConvertToBillDtos(this IEnumerable<BillModel>? dtos)
    {
        return dtos?.Select(s => s.ConvertToBillDto()) ?? Enumerable.Empty<BillDto>();
    }

    /// <summary>
    /// If the schedule's own number parses as an integer, it becomes the due index, so "3" gives 3.
    /// Otherwise the due index keeps whatever value the model starts with.
    /// </summary>
    public static BillModel? ConvertoBillModel(this BillScheduleDto dto, string billNumber)
    {
        var result = dto is null ? null : new BillModel
        {
            AmountAllTaxes = dto.AmountAllTaxes,
            DateLocal = dto.DateUtc.ToLocalTime(),
            Number = billNumber,
            PaymentMode = dto.PaymentMode,
            StatusBill = dto.StatusBill,
            IsBankSchedule = true,
        };

        if (result is not null && int.TryParse(dto.Number, out int dueIndex) == true)
        {
            result.DueIndex = dueIndex;
        }

        return result;
    }

    public static IEnumerable<BillModel> ConvertToBillModels(this IEnumerable<BillScheduleDto>? dtos, string billNumber)
    {
        return dtos?.Select(s => s.ConvertoBillModel(billNumber)) ?? Enumerable.Empty<BillModel>();
    }

    /// <summary>
    /// Writes the model's Number, which for schedule models built by ConvertoBillModel is the
    /// parent bill's number.
    /// </summary>
    public static BillScheduleDto? ConvertToBillScheduleDto(this BillModel model)
    {
        if (model is null)
        {
            return null;
        }

        return new BillScheduleDto()
        {
            ArticleCodes = model.ArticleCodes,
            AmountAllTaxes = model.AmountAllTaxes,
            DateUtc = model.DateLocal.ToUniversalTime(),
            LicenceNumbers = model.LicenceNumbers,
            Number = model.Number,
            PaymentMode = model.PaymentMode,
            StatusBill = model.StatusBill,
        };
    }

    public static IEnumerable<BillScheduleDto> ConvertToBillScheduleDtos(this IEnumerable<BillModel>? dtos)
    {
        return dtos?.Select(s => s.ConvertToBillScheduleDto()) ?? Enumerable.Empty<BillScheduleDto>();
    }
    
    public static ChangePaymentModeDto ToDto(this ChangePaymentModeModel model)
    {
        // A null model gives null; otherwise the phone, code, admin flag and the three user fields
        // are copied across.
        return model is null ? null : new ChangePaymentModeDto
        {
             Phone = model.Phone,
             PcfCode = model.PcfCode,     
             IsAdmin = model.IsAdmin,
             UserEmail = model.UserEmail,     
             UserFirstName  = model.UserFirstName,   
             UserLastName = model.UserLastName
        };
    }
}
