/*
 * Maps JeDeclare account data in two one-way directions. An existing account read as
 * JeDeclareAccountDto becomes a JeDeclareAccountModel, and a JeDeclareCreateAccountModel becomes
 * the JeDeclareCreateAccountDto used to create one. Each mapping returns null for null input.
 */
using Discovery.BusinessLogic.Models;
using Discovery.Dto;

namespace Discovery.BusinessLogic.Extensions.MapperExtensions;

public static class JeDeclareMapperExtensions
{
    /// <summary>
    /// Login and password are copied as received, along with Id, PcfCode and Status.
    /// </summary>
    public static JeDeclareAccountModel? ToModel(this JeDeclareAccountDto? dto)
    {
        return dto == null
            ? null
            : new JeDeclareAccountModel
            {
                Id = dto.Id,
                JdcLogin = dto.JdcLogin,
                JdcPassword = dto.JdcPassword,
                PcfCode = dto.PcfCode,
                Status = dto.Status
            };
    }

    /// <summary>
    /// Copies identity, contact, address, the company identifiers Siren and Nic, and the chosen
    /// login. No Id, PcfCode or Status is set here.
    /// </summary>
    public static JeDeclareCreateAccountDto? ToDto(this JeDeclareCreateAccountModel? model)
    {
        return model == null
            ? null
            : new JeDeclareCreateAccountDto
            {
                AddressCity = model.AddressCity,
                AddressComplementary = model.AddressComplementary,
                AddressCountry = model.AddressCountry,
                AddressStreet = model.AddressStreet,
                AddressZipCode = model.AddressZipCode,
                Civility = model.Civility,
                CompanyName = model.CompanyName,
                ContactEmail = model.ContactEmail,
                FirstName = model.FirstName,
                JdcLogin = model.JdcLogin,
                LastName = model.LastName,
                Nic = model.Nic,
                Phone = model.Phone,
                Siren = model.Siren
            };
    }
}
