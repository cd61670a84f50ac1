/*
 * Builds Bogus fakers that produce test instances of DTOs and business models, plus lookup tables
 * those fakers read from. Getters written with => build a fresh Faker on every access, while
 * auto-properties and the public field are built once at type initialization and shared by every
 * caller, so Faker state such as IndexVariable carries over from one generation to the next.
 * Nested models come from calling other fakers inside rule lambdas, which run only at generation
 * time, so the order of the static declarations does not matter. ProductUtils holds
 * position-aligned lists that ProductModel uses to turn a chosen short name and level into display
 * names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Saas;

namespace Discovery.Client.Fakers
{
	using System.Runtime.CompilerServices;
	using Discovery.Dto.Enumerations;

	[ExcludeFromCodeCoverage]
	public static class FakerUtils
	{
		/// <summary>
		/// Picks a window of profile names starting at IndexFaker modulo the count, and the Range
		/// end is exclusive. The window holds two names, but once three or fewer names remain from
		/// the start it stops just before the last name. For example, with five profiles, index 0
		/// gives names 0 and 1, and index 3 gives only name 3. Because IndexFaker advances with
		/// each generated object, consecutive users get shifting windows.
		/// </summary>
		public static string[] RandomizeProfiles(Bogus.Faker faker)
		{
			string[] strings = FakerUtils.StringProfiles();
			int index1 = faker.IndexFaker % strings.Length;
			int end = strings.Length - index1 <= 3 ? strings.Length - 1 : index1 + 2;
			return RuntimeHelpers.GetSubArray<string>(strings, new Range(index1, end));
		}

		private static Profile[] EnumProfiles()
		{
			return Enum.GetValues<Profile>();
		}

		private static string[] StringProfiles()
		{
			// Converts each Profile value to its member name in declaration order, which fixes the
			// positions that RandomizeProfiles slices.
			return FakerUtils.EnumProfiles().Select<Profile, string>((Func<Profile, string>) (s => s.ToString())).ToArray<string>();
		}

		public static Bogus.Faker<DiscoverySaasArticleLibelleDto> SaasArticleLibelleDtoFaker
		{
			get => new Bogus.Faker<DiscoverySaasArticleLibelleDto>().RuleFor<string>((System.Linq.Expressions.Expression<Func<DiscoverySaasArticleLibelleDto, string>>) (e => e.ArticleLibelle), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<DiscoverySaasArticleLibelleDto, string>>) (e => e.ArticleShortname), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<DiscoverySaasArticleLibelleDto, string>>) (e => e.LaId), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<DiscoverySaasArticleLibelleDto, string>>) (e => e.PaId), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz")));
		}

		public static Bogus.Faker<DiscoveryReturnDto<IEnumerable<DiscoverySaasArticleLibelleDto>>> ReturnSaasArticleLibelleDtoDtoFaker
		{
			// Retour is given a value rather than a lambda, so its two items are generated once
			// when this faker is built, and that same array is assigned to every object the faker
			// generates. Success is always true.
			get => new Bogus.Faker<DiscoveryReturnDto<IEnumerable<DiscoverySaasArticleLibelleDto>>>().RuleFor<IEnumerable<DiscoverySaasArticleLibelleDto>>((System.Linq.Expressions.Expression<Func<DiscoveryReturnDto<IEnumerable<DiscoverySaasArticleLibelleDto>>, IEnumerable<DiscoverySaasArticleLibelleDto>>>) (e => e.Retour), (IEnumerable<DiscoverySaasArticleLibelleDto>) FakerUtils.SaasArticleLibelleDtoFaker.Generate(2).ToArray<DiscoverySaasArticleLibelleDto>()).RuleFor<bool>((System.Linq.Expressions.Expression<Func<DiscoveryReturnDto<IEnumerable<DiscoverySaasArticleLibelleDto>>, bool>>) (e => e.Success), true);
		}

		public static Bogus.Faker<DiscoveryFilteredSaasDossierDto> FilteredSaasDossierDtoFaker
		{
			get => new Bogus.Faker<DiscoveryFilteredSaasDossierDto>().RuleFor<string>((System.Linq.Expressions.Expression<Func<DiscoveryFilteredSaasDossierDto, string>>) (e => e.FolderLabel), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(3, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<DiscoveryFilteredSaasDossierDto, string>>) (e => e.ArticleLabel), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(3, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<int>((System.Linq.Expressions.Expression<Func<DiscoveryFilteredSaasDossierDto, int>>) (e => e.NbCollabsAttached), (Func<Bogus.Faker, int>) (faker => faker.Random.Int()));
		}

		public static Bogus.Faker<Privivan.Common.Paginate.PaginatedResponse<DiscoveryFilteredSaasDossierDto>> PaginatedResponseFilteredSaasDossierDtoFaker
		{
			// As above, Datas is generated once per faker build and shared by every generated
			// page. TotalItems is any random int and is unrelated to the two items.
			get => new Bogus.Faker<Privivan.Common.Paginate.PaginatedResponse<DiscoveryFilteredSaasDossierDto>>().RuleFor<IEnumerable<DiscoveryFilteredSaasDossierDto>>((System.Linq.Expressions.Expression<Func<Privivan.Common.Paginate.PaginatedResponse<DiscoveryFilteredSaasDossierDto>, IEnumerable<DiscoveryFilteredSaasDossierDto>>>) (e => e.Datas), (IEnumerable<DiscoveryFilteredSaasDossierDto>) FakerUtils.FilteredSaasDossierDtoFaker.Generate(2)).RuleFor<int>((System.Linq.Expressions.Expression<Func<Privivan.Common.Paginate.PaginatedResponse<DiscoveryFilteredSaasDossierDto>, int>>) (e => e.TotalItems), (Func<Bogus.Faker, int>) (faker => faker.Random.Int()));
		}

		public static Bogus.Faker<SaasFolderModel> ReducedSaasFolderModelFaker
		{
			get => new Bogus.Faker<SaasFolderModel>().RuleFor<string>((System.Linq.Expressions.Expression<Func<SaasFolderModel, string>>) (e => e.FolderName), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(3, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<SaasFolderModel, string>>) (e => e.ApplicationName), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(3, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<int>((System.Linq.Expressions.Expression<Func<SaasFolderModel, int>>) (e => e.NbCollabsAttached), (Func<Bogus.Faker, int>) (faker => faker.Random.Int()));
		}

		/// <summary>
		/// PcfCode pads a number from 1 to 9999999999 to ten digits, so 42 becomes "0000000042".
		/// Each tier gets ten contacts and one or two licences, since Random.Next(1, 3) excludes 3.
		/// </summary>
		public static Bogus.Faker<TierModel> TierModel { get; } = new Bogus.Faker<TierModel>().RuleFor<string>((System.Linq.Expressions.Expression<Func<TierModel, string>>) (e => e.PcfCode), (Func<Bogus.Faker, string>) (faker => faker.Random.Long(1L, 9999999999L).ToString().PadLeft(10, '0'))).RuleFor<string>((System.Linq.Expressions.Expression<Func<TierModel, string>>) (e => e.RaisonSociale), (Func<Bogus.Faker, string>) (faker => faker.Company.CompanyName())).RuleFor<UserModel[]>((System.Linq.Expressions.Expression<Func<TierModel, UserModel[]>>) (e => e.Contacts), (Func<Bogus.Faker, UserModel[]>) (_ => FakerUtils.UserModelFaker.Generate(10).ToArray<UserModel>())).RuleFor<LicenceModel[]>((System.Linq.Expressions.Expression<Func<TierModel, LicenceModel[]>>) (e => e.Licences), (Func<Bogus.Faker, LicenceModel[]>) (_ => FakerUtils.LicenceModel.Generate(new Random().Next(1, 3)).ToArray<LicenceModel>()));

		/// <summary>
		/// FinishWith runs after the rules, so StartDate is derived from the already generated
		/// EndDate and always falls exactly one year before it.
		/// </summary>
		public static Bogus.Faker<LicenceModel> LicenceModel { get; } = new Bogus.Faker<LicenceModel>().RuleFor<DateTime>((System.Linq.Expressions.Expression<Func<LicenceModel, DateTime>>) (e => e.EndDate), (Func<Bogus.Faker, DateTime>) (faker => new Random().Next(0, 1) % 2 != 0 ? faker.Date.Soon(180) : faker.Date.Recent(180))).RuleFor<bool>((System.Linq.Expressions.Expression<Func<LicenceModel, bool>>) (e => e.IsRenewAutomaticaly), (Func<Bogus.Faker, bool>) (faker => faker.Random.Bool())).FinishWith((Action<Bogus.Faker, LicenceModel>) ((_, licence) => licence.StartDate = licence.EndDate.AddYears(-1)));

		/// <summary>
		/// ApplicationLevel draws an index from 0 to 3, so only the first four Level values (10 to
		/// 40) occur. FinishWith then maps values to names by position: the short name's index in
		/// ProductShortNames selects the ProductNames entry, and the level's index in Level selects
		/// the LevelName entry. For example, level 30 sits at index 2, so LevelName[2] is used.
		/// </summary>
		public static Bogus.Faker<ProductModel> ProductModel { get; } = new Bogus.Faker<ProductModel>().RuleFor<ProductShortName>((System.Linq.Expressions.Expression<Func<ProductModel, ProductShortName>>) (e => e.MiniShortName), (Func<Bogus.Faker, ProductShortName>) (faker => faker.Random.Enum<ProductShortName>())).RuleFor<int>((System.Linq.Expressions.Expression<Func<ProductModel, int>>) (e => e.ApplicationLevel), (Func<Bogus.Faker, int>) (_ => ProductUtils.Level[new Random().Next(0, 4)])).RuleFor<Version>((System.Linq.Expressions.Expression<Func<ProductModel, Version>>) (e => e.Version), (Func<Bogus.Faker, Version>) (faker => faker.System.Version())).FinishWith((Action<Bogus.Faker, ProductModel>) ((_, product) =>
        {
            // Every ProductShortName value that Random.Enum may pick must appear in
            // ProductShortNames. Otherwise IndexOf returns -1 and the list indexer throws
            // ArgumentOutOfRangeException.
            int index1 = ProductUtils.ProductShortNames.IndexOf(product.MiniShortName);
            product.Name = ProductUtils.ProductNames[index1];
            int index2 = ProductUtils.Level.IndexOf(product.ApplicationLevel);
            product.StringApplicationLevel = ProductUtils.LevelName[index2];
        }));

        /// <summary>
        /// Category is one of two fixed labels, chosen by whether Int(0, 1) is even. Publication
        /// dates fall within the last three days, and each item gets zero to two links from the
        /// NewsLink faker.
        /// </summary>
        public static Bogus.Faker<NewsModel> NewsModel { get; } = new Bogus.Faker<NewsModel>()
			.RuleFor<string>((System.Linq.Expressions.Expression<Func<NewsModel, string>>) (e => e.Category), (Func<Bogus.Faker, string>) (faker => faker.Random.Int(0, 1) % 2 == 0 ? "nouveautés" : "conseils et astuces")).RuleFor<DateTime>((System.Linq.Expressions.Expression<Func<NewsModel, DateTime>>) (e => e.PublicationDate), (Func<Bogus.Faker, DateTime>) (faker => faker.Date.Recent(3))).RuleFor<string>((System.Linq.Expressions.Expression<Func<NewsModel, string>>) (e => e.Title), (Func<Bogus.Faker, string>) (faker => faker.Lorem.Sentence(5, 5))).RuleFor<string>((System.Linq.Expressions.Expression<Func<NewsModel, string>>) (e => e.ShortContent), (Func<Bogus.Faker, string>) (faker => faker.Lorem.Paragraph())).RuleFor<string>((System.Linq.Expressions.Expression<Func<NewsModel, string>>) (e => e.Content), (Func<Bogus.Faker, string>) (faker => faker.Lorem.Paragraphs(3, "\n\n"))).RuleFor<List<NewsLink>>((System.Linq.Expressions.Expression<Func<NewsModel, List<NewsLink>>>) (e => e.Links), (Func<Bogus.Faker, List<NewsLink>>) (faker => NewsLink.Generate(faker.Random.Int(0, 2))));

		public static Bogus.Faker<NewsLink> NewsLink { get; } = new Bogus.Faker<NewsLink>().RuleFor<string>((System.Linq.Expressions.Expression<Func<NewsLink, string>>) (e => e.Link), (Func<Bogus.Faker, string>) (_ => "/test"));

		/// <summary>
		/// This shared static faker keeps IndexVariable between calls, so generated items follow a
		/// six-step cycle set by FinishWith. FinishWith always overwrites the random
		/// OpeningTimeType chosen by the rule here.
		/// </summary>
		public static Bogus.Faker<OpeningTime> OpeningTime { get; } = new Bogus.Faker<OpeningTime>().RuleFor<OpeningTimeTypes>((System.Linq.Expressions.Expression<Func<OpeningTime, OpeningTimeTypes>>) (e => e.OpeningTimeType), (Func<Bogus.Faker, OpeningTimeTypes>) (faker => faker.Random.Enum<OpeningTimeTypes>())).RuleFor<DateTimeRange[]>((System.Linq.Expressions.Expression<Func<OpeningTime, DateTimeRange[]>>) (e => e.OpeningTimeRanges), (Func<Bogus.Faker, DateTimeRange[]>) (faker =>
		{
			// Rules run before FinishWith, so this reads the counter before it advances: positions
			// 0 to 3 close at 18:30, and positions 4 and 5 close at 18:00. Only the time of day is
			// meaningful, and the date part is year 1.
			return faker.IndexVariable < 4 ? new DateTimeRange[1]
			{
			  new DateTimeRange()
			  {
				StartTime = new DateTime(1, 1, 1, 9, 0, 0),
				EndTime = new DateTime(1, 1, 1, 18, 30, 0)
			  }
			} : new DateTimeRange[1]
			{
			  new DateTimeRange()
			  {
				StartTime = new DateTime(1, 1, 1, 9, 0, 0),
				EndTime = new DateTime(1, 1, 1, 18, 0, 0)
			  }
			};
		})).FinishWith((Action<Bogus.Faker, OpeningTime>) ((faker, openingTime) =>
		{
			// Positions 0 to 4 become weekday entries with num = position + 1. DayOfWeek counts
			// Sunday as 0, so position 0 gives Monday and position 4 gives Friday.
			if (faker.IndexVariable < 5)
			{
				openingTime.OpeningTimeType = OpeningTimeTypes.Day;
				int num = faker.IndexVariable + 1;
				if (num == 7)
					num = 0;
				openingTime.DayOfWeek = (DayOfWeek) num;
			}
			else
			{
				// Only position 5 reaches this branch, and it yields month 8.
				openingTime.OpeningTimeType = OpeningTimeTypes.Month;
				openingTime.Month = faker.IndexVariable + 3;
			}
			// Advances the counter and wraps after 5, so six generations in a row yield Monday to
			// Friday and then month 8, and the seventh starts again at Monday.
			if (faker.IndexVariable == 5)
				faker.IndexVariable = 0;
			else
				++faker.IndexVariable;
		}));

		public static Bogus.Faker<PersonalInformationModel> PersonalInformationModelFaker { get; } = new Bogus.Faker<PersonalInformationModel>().RuleFor<string>((System.Linq.Expressions.Expression<Func<PersonalInformationModel, string>>) (e => e.CompanyName), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz")));

		/// <summary>
		/// AllProfiles comes from RandomizeProfiles, so it depends on each user's generation index.
		/// FinishWith builds Email from the already generated first and last names, so the address
		/// always matches them.
		/// </summary>
		public static Bogus.Faker<UserModel> UserModelFaker { get; } =
			new Bogus.Faker<UserModel>().RuleFor<string>((System.Linq.Expressions.Expression<Func<UserModel, string>>) (e => e.Civility), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<int>((System.Linq.Expressions.Expression<Func<UserModel, int>>) (e => e.ContactId), (Func<Bogus.Faker, int>) (faker => faker.Random.Int())).RuleFor<string>((System.Linq.Expressions.Expression<Func<UserModel, string>>) (e => e.FirstName), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<UserModel, string>>) (e => e.Id), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<UserModel, string>>) (e => e.LastName), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<UserModel, string>>) (e => e.NewProfile), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<string>((System.Linq.Expressions.Expression<Func<UserModel, string>>) (e => e.PcfCode), (Func<Bogus.Faker, string>) (faker => faker.Random.String2(2, "abcdefghijklmnopqrstuvwxyz"))).RuleFor<List<string>>((System.Linq.Expressions.Expression<Func<UserModel, List<string>>>) (e => e.AllProfiles), (Func<Bogus.Faker, List<string>>) (faker => FakerUtils.RandomizeProfiles(faker).ToList<string>())).RuleFor<bool>((System.Linq.Expressions.Expression<Func<UserModel, bool>>) (e => e.Selected), (Func<Bogus.Faker, bool>) (faker => faker.Random.Bool())).RuleFor<Discovery.BusinessLogic.Enumerations.UserStatus>((System.Linq.Expressions.Expression<Func<UserModel, Discovery.BusinessLogic.Enumerations.UserStatus>>) (e => e.Status), (Func<Bogus.Faker, Discovery.BusinessLogic.Enumerations.UserStatus>) (faker => faker.Random.Enum<Discovery.BusinessLogic.Enumerations.UserStatus>())).FinishWith((Action<Bogus.Faker, UserModel>) ((_, user) => user.Email = $"{user.FirstName}.{user.LastName}@privivan.example"));

		/// <summary>
		/// Contacts is a fixed value, so every generated object shares the same array instance.
		/// DosId comes from Int(2), a random int of at least 2.
		/// </summary>
		public static Bogus.Faker<DiscoverySaasDetachContactsDto> SaasDetachContactsDto = new Bogus.Faker<DiscoverySaasDetachContactsDto>()
			.RuleFor<int>((System.Linq.Expressions.Expression<Func<DiscoverySaasDetachContactsDto, int>>) (e => e.DosId), (Func<Bogus.Faker, int>) (faker => faker.Random.Int(2))).RuleFor<string[]>((System.Linq.Expressions.Expression<Func<DiscoverySaasDetachContactsDto, string[]>>) (e => e.Contacts), new[] { "00000", "000000", "00000" });
	}

	/// <summary>
	/// These lists are read by index. ProductNames must keep the same order as ProductShortNames,
	/// and LevelName the same order as Level, or ProductModel assigns mismatched names.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public static class ProductUtils
	{
		public static List<string> ProductNames { get; } = new List<string>()
		{
			"Gestion Commerciale",
			"Comptabilité",
			"Paie"
        };

		public static List<string> LevelName { get; } = new List<string>()
		{
			"Accompagné",
			"TPE",
			"PRO",
			"PME",
			"Autonome"
		};

		public static List<int> Level { get; } = new List<int>()
		{
			10,
			20,
			30,
			40,
			50
		};

		public static List<ProductShortName> ProductShortNames { get; } = new()
        {
            ProductShortName.INV,
            ProductShortName.ACC,
            ProductShortName.PAY
        };
	}
}
