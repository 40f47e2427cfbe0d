/*
 * Fixed localization term and term-group definitions, each with a hard-coded Guid, built once when
 * the class is first used. Terms point at their group through the group Guids, and groups list
 * their terms. Map indexes all terms by Guid for the Guid lookup, while the name lookup scans
 * AllTerms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eltador.Localization.Dto.Groups;
using Eltador.Localization.Dto.Terms;

namespace Eltador.AssetDeployment2
{
    public static class TranslationTerms
    {
        /// <summary>
        /// Static initializers run in textual order, so these Guids must stay above the terms and
        /// groups that read them, terms must stay above groups, and AllTerms must stay above Map.
        /// Moving Map up would make it read a null AllTerms and fail type initialization.
        /// </summary>
        private static readonly Guid CategoryGroupGuid = Guid.Parse("b5fe4ec3-c028-4d0f-9bff-8d773b75edaa");
        private static readonly Guid VariantGroupGuid = Guid.Parse("3fa4ca17-9da4-4514-bb3a-36211f141e5b");
        private static readonly Guid TagGroupGuid = Guid.Parse("03f97c97-6b9e-4051-93e6-ec06aad2fc6a");

        public static TermResponse VariantName { get; } = new TermResponse
        {
            Guid = Guid.Parse("6be7a00a-d01f-4928-8905-5f63d2237833"), GroupGuid = VariantGroupGuid, Name = "variant.name", Unique = true
        };

        public static TermResponse VariantDescription { get; } = new TermResponse
        {
            Guid = Guid.Parse("c4f16671-d9b7-4f37-acec-005436157f21"), GroupGuid = VariantGroupGuid, Name = "variant.description", Unique = false
        };

        public static TermResponse CategoryName { get; } = new TermResponse
        {
            Guid = Guid.Parse("9ec7e074-99d5-40f9-83c5-44860fb347ce"), GroupGuid = CategoryGroupGuid, Name = "category.name", Unique = true
        };

        public static TermResponse TagName { get; } = new TermResponse
        {
            Guid = Guid.Parse("1d0042b7-35a2-47b9-a6fd-b2c6d6bdba26"), GroupGuid = TagGroupGuid, Name = "tag.name", Unique = true
        };

        public static TermGroupResponse CategoryGroup { get; } = new TermGroupResponse
        {
            Guid = CategoryGroupGuid, Name = "category", Terms = new[] { CategoryName }
        };

        public static TermGroupResponse TagGroup { get; } = new TermGroupResponse
        {
            Guid = TagGroupGuid, Name = "tag", Terms = new[] { TagName }
        };

        public static TermGroupResponse VariantGroup { get; } = new TermGroupResponse
        {
            Guid = VariantGroupGuid, Name = "variant", Terms = new[] { VariantName, VariantDescription }
        };

        /// <summary>
        /// Unlike the other members, this builds a new array on each read, so two reads return
        /// different instances.
        /// </summary>
        public static ICollection<TermGroupResponse> AllGroups => new[] { VariantGroup, TagGroup, CategoryGroup };

        public static ICollection<TermResponse> AllTerms { get; } = new List<TermResponse>
        {
            VariantName, VariantDescription, CategoryName, TagName
        };

        /// <summary>
        /// ToDictionary throws on a duplicate Guid, so two terms sharing a Guid would make the
        /// whole class fail to initialize.
        /// </summary>
        public static IDictionary<Guid, TermResponse> Map { get; } = AllTerms.ToDictionary(l => l.Guid);

        /// <summary>
        /// Returns null for an unknown Guid instead of throwing.
        /// </summary>
        public static TermResponse Resolve(Guid guid) => Map.TryGetValue(guid, out TermResponse l) ? l : null;

        /// <summary>
        /// An exact, case-sensitive name match over AllTerms in list order: "variant.name" finds
        /// VariantName, while "Variant.Name" returns null.
        /// </summary>
        public static TermResponse Resolve(string name) => AllTerms.FirstOrDefault(m => m.Name == name);
    }
}
