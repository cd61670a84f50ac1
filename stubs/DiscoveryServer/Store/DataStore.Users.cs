// Stand-in for the web API's database: the users area (logins created and deleted by an administrator, primary contact).
using System.Security.Cryptography;
using Discovery.Dto.Contacts;
using Privivan.Authentification.Dtos;
using Privivan.Authentification.Dtos.Users;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>The tier's primary contact: the one chosen, else its first contact, else its first user; 0 when none.</summary>
    public int PrimaryContactId(string? pcfCode)
        => Data.PrimaryContacts.FirstOrDefault(p => SameTier(p.PcfCode, pcfCode))?.ContactId
           ?? FindTier(pcfCode)?.Tier.Contacts.FirstOrDefault()?.ContactId
           ?? Users.FirstOrDefault(u => SameTier(u.User.PcfCode, pcfCode))?.User.ContactId
           ?? 0;

    public void SetPrimaryContactId(string pcfCode, int contactId)
    {
        Data.PrimaryContacts.RemoveAll(p => SameTier(p.PcfCode, pcfCode));
        Data.PrimaryContacts.Add(new StoredPrimaryContact { PcfCode = pcfCode, ContactId = contactId });
    }

    /// <summary>A new login and its contact in the tier, with a first password sent by the welcome mail.</summary>
    public StoredUser CreateUser(UserDto dto)
    {
        var contactId = Tiers.SelectMany(t => t.Tier.Contacts).Select(c => c.ContactId)
            .Concat(Users.Select(u => u.User.ContactId ?? 0)).DefaultIfEmpty(0).Max() + 1;
        var user = new StoredUser
        {
            User = new UserDto
            {
                Id = FindUserById($"user-{contactId}") is null ? $"user-{contactId}" : Guid.NewGuid().ToString("N"),
                PcfCode = dto.PcfCode,
                ContactId = contactId,
                Civility = dto.Civility,
                FirstName = dto.FirstName?.Trim(),
                LastName = dto.LastName?.Trim(),
                Email = dto.Email?.Trim(),
                Roles = dto.Roles,
            },
        };
        Users.Add(user);
        FindTier(dto.PcfCode)?.Tier.Contacts.Add(new DiscoveryContactDto { ContactId = contactId, PcfCode = dto.PcfCode });
        SyncContact(user);
        SendPasswordEmail(user, EmailType.Welcome);
        return user;
    }

    /// <summary>
    /// Records the password e-mail. A user who has not chosen a password yet gets a new first
    /// password in it, the one that the sign-in form then takes.
    /// </summary>
    public StoredMail SendPasswordEmail(StoredUser user, EmailType type)
    {
        var body = $"Bonjour {user.User.FirstName} {user.User.LastName}, ";
        if (!user.User.PasswordSet)
        {
            user.Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant();
            body += $"votre identifiant est {user.User.Email} et votre mot de passe provisoire {user.Password}.";
        }
        else
        {
            body += "pour changer votre mot de passe, connectez-vous puis ouvrez Sécurité et connexion.";
        }

        return RecordMail(user.User.Email ?? "", type == EmailType.Welcome ? "Bienvenue" : "Votre mot de passe", body);
    }
}
