/*
 * Caches reflected public property lists for many DTO and settings types, so that form and label
 * code can look up a PropertyInfo by name and turn its attributes into display text or a required
 * flag. Each named list is built the first time its property is read, by calling GetProperties on
 * one type or on two types joined together. It is then kept in a static field, and later reads
 * return that same List instance. The matching Get...Property methods search that list with
 * Single, so a name must occur in it exactly once. GetPropertyInfos and GetDtoProperty<T> do the
 * same job for any Type, using one ConcurrentDictionary instead of a field per type, while
 * GetLabelName, GetLabelShortName and IsRequired read attributes from any PropertyInfo these
 * lookups return.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using MELVATIA.Infrastructure.Dtos.Projects;
using MELVATIA.Model.SerializedObjects;
using MELVATIA.Infrastructure.Dtos.Contacts;
using MELVATIA.Infrastructure.Dtos.Contracts;
using MELVATIA.Infrastructure.Dtos.JPAC;
using MELVATIA.Infrastructure.Dtos.Gateway.ChangeLogs;
using MELVATIA.Infrastructure.Dtos;
using MELVATIA.Infrastructure.Dtos.Users;
using MELVATIA.Infrastructure.Dtos.Reports;
using MELVATIA.Infrastructure.Dtos.ChangeLog;
using MELVATIA.Infrastructure.Dtos.CompositeRates;
using MELVATIA.Infrastructure.Dtos.Outputs;
using MELVATIA.Infrastructure.Dtos.PnB;
using MELVATIA.Infrastructure.Dtos.PnB.Proposals;
using MELVATIA.Infrastructure.Dtos.Gateway.PnB;
using MELVATIA.Infrastructure.Dtos.TPAC;
using MELVATIA.Model.TPAC.SerializedObjects;

namespace MELVATIA.Web.Common
{
   /// <summary>
   /// All state here is static, and no member of this class clears a cache once it is filled, so
   /// each list is built at most once per field in single-threaded use and is then reused by every
   /// caller.
   /// </summary>
   public static class PropertyReflections
   {
      /// <summary>
      /// Stays null until ProjectDashboardDtoProperties is first read. From then on the getter
      /// hands out this same list, so any change a caller makes to it is seen by every later
      /// caller.
      /// </summary>
      private static List<PropertyInfo> projectDashboardDtoProperties;

      public static List<PropertyInfo> ProjectDashboardDtoProperties
      {
         get
         {
            if (projectDashboardDtoProperties == null)
            {
               // GetProperties with no binding flags returns the public instance and static
               // properties of ProjectDashboardDto, including inherited public ones. Reflection
               // does not promise any order, so code that reads these lists should match by name,
               // not by position.
               projectDashboardDtoProperties = typeof(ProjectDashboardDto).GetProperties().ToList();
            }

            return projectDashboardDtoProperties;
         }
      }

      private static List<PropertyInfo> projectSetupDtoProperties;

      public static List<PropertyInfo> ProjectSetupDtoProperties
      {
         get
         {
            if (projectSetupDtoProperties == null)
            {
               projectSetupDtoProperties = typeof(ProjectSetupDto).GetProperties().ToList();
            }

            return projectSetupDtoProperties;
         }
      }

      /// <summary>
      /// Single throws InvalidOperationException when no property has this exact, case-sensitive
      /// name, and also when more than one does. A misspelled name therefore fails at the call
      /// instead of yielding null.
      /// </summary>
      public static PropertyInfo GetProjectSetupDtoProperty(string name)
      {
         return ProjectSetupDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> projectTypeDataProperties;

      public static List<PropertyInfo> ProjectTypeDataProperties
      {
         get
         {
            if (projectTypeDataProperties == null)
            {
               // Reflects ProjectTypeData from the serialized-objects namespace rather than a DTO
               // type.
               projectTypeDataProperties = typeof(ProjectTypeData).GetProperties().ToList();
            }

            return projectTypeDataProperties;
         }
      }

      public static PropertyInfo GetprojectTypeDataProperty(string name)
      {
         // Resolves names against the ProjectTypeData list only, with the same Single rule as the
         // other lookups.
         return ProjectTypeDataProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> projectTeamDtoProperties;

      public static List<PropertyInfo> ProjectTeamDtoProperties
      {
         get
         {
            if (projectTeamDtoProperties == null)
            {
               // Reflects ProjectTeamDto; GetProjectTeamDtoProperty below searches this list.
               projectTeamDtoProperties = typeof(ProjectTeamDto).GetProperties().ToList();
            }

            return projectTeamDtoProperties;
         }
      }

      public static PropertyInfo GetProjectTeamDtoProperty(string name)
      {
         return ProjectTeamDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> customerDtoProperties;
      public static List<PropertyInfo> CustomerDtoProperties
      {
         get
         {
            if (customerDtoProperties == null)
            {
               // Reflects CustomerDto.
               customerDtoProperties = typeof(CustomerDto).GetProperties().ToList();
            }

            return customerDtoProperties;
         }
      }

      public static PropertyInfo GetCustomerDtoProperty(string name)
      {
         return CustomerDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> personDtoProperties;
      public static List<PropertyInfo> PersonDtoProperties
      {
         get
         {
            if (personDtoProperties == null)
            {
               // Reflects PersonDto; its lookup, GetPersonDtoProperty, sits below the
               // ContactCardDto members.
               personDtoProperties = typeof(PersonDto).GetProperties().ToList();
            }

            return personDtoProperties;
         }
      }

      /// <summary>
      /// Reads ContactCardDtoProperties, declared just below. That property fills its field on
      /// first use, so the order in which the field and this method are declared has no effect.
      /// </summary>
      public static PropertyInfo GetContactCardDtoProperty(string name)
      {
         return ContactCardDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> contactCardDtoProperties;
      public static List<PropertyInfo> ContactCardDtoProperties
      {
         get
         {
            if (contactCardDtoProperties == null)
            {
               // Reflects ContactCardDto, a list separate from the PersonDto one above.
               contactCardDtoProperties = typeof(ContactCardDto).GetProperties().ToList();
            }

            return contactCardDtoProperties;
         }
      }

      public static PropertyInfo GetPersonDtoProperty(string name)
      {
         // Searches the PersonDto list declared above, not the ContactCardDto list beside it.
         return PersonDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> contractDtoProperties;
      public static List<PropertyInfo> ContractDtoProperties
      {
         get
         {
            if (contractDtoProperties == null)
            {
               // Reflects ContractDto.
               contractDtoProperties = typeof(ContractDto).GetProperties().ToList();
            }

            return contractDtoProperties;
         }
      }

      public static PropertyInfo GetContractDtoProperty(string name)
      {
         return ContractDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> jpacProjectConnectionDtoProperties;
      public static List<PropertyInfo> JPACProjectConnectionDtoProperties
      {
         get
         {
            if (jpacProjectConnectionDtoProperties == null)
            {
               // The list behind this property name reflects JPACDetailsDto, so
               // GetJPACProjectConnectionProperty resolves names against JPACDetailsDto's
               // properties.
               jpacProjectConnectionDtoProperties = typeof(JPACDetailsDto).GetProperties().ToList();
            }

            return jpacProjectConnectionDtoProperties;
         }
      }

      public static PropertyInfo GetJPACProjectConnectionProperty(string name)
      {
         return JPACProjectConnectionDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> contractReviewPageDtoProperties;
      public static List<PropertyInfo> ContractReviewPageDtoProperties
      {
         get
         {
            if (contractReviewPageDtoProperties == null)
            {
               // Reflects ContractReviewPageDto.
               contractReviewPageDtoProperties = typeof(ContractReviewPageDto).GetProperties().ToList();
            }

            return contractReviewPageDtoProperties;
         }
      }

      public static PropertyInfo GetContractReviewPageDtoProperty(string name)
      {
         return ContractReviewPageDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> newProjectDtoProperties;
      public static List<PropertyInfo> NewProjectDtoProperties
      {
         get
         {
            if (newProjectDtoProperties == null)
            {
               // Reflects ProjectCreateDto, so lookups through GetNewProjectDtoProperty resolve
               // against that type's properties.
               newProjectDtoProperties = typeof(ProjectCreateDto).GetProperties().ToList();
            }

            return newProjectDtoProperties;
         }
      }

      public static PropertyInfo GetNewProjectDtoProperty(string name)
      {
         return NewProjectDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> companyDtoProperties;
      public static List<PropertyInfo> CompanyDtoProperties
      {
         get
         {
            if (companyDtoProperties == null)
            {
               // Starts the combined list with CompanyDto's properties and then appends
               // CompanySettingsData's, so one list covers fields from both types. A PropertyInfo
               // taken from the second part belongs to CompanySettingsData, so GetValue or
               // SetValue on it needs a CompanySettingsData instance; passing a CompanyDto throws
               // TargetException.
               var properties = typeof(CompanyDto).GetProperties().ToList();
               // If both types declare a property with the same name, the list holds two entries
               // with that name, and GetCompanyDtoProperty throws for it because Single finds two
               // matches.
               properties.AddRange(typeof(MELVATIA.Common.SerializedObjects.CompanySettingsData).GetProperties());
               // The field is assigned only after both parts are added, so a later read sees
               // either null, which triggers a rebuild, or the full combined list.
               companyDtoProperties = properties;
            }

            return companyDtoProperties;
         }
      }

      public static PropertyInfo GetCompanyDtoProperty(string name)
      {
         return CompanyDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> subsidiaryDtoProperties;
      public static List<PropertyInfo> SubsidiaryDtoProperties
      {
         get
         {
            if (subsidiaryDtoProperties == null)
            {
               subsidiaryDtoProperties = typeof(SubsidiaryDto).GetProperties().ToList();
            }

            return subsidiaryDtoProperties;
         }
      }

      public static PropertyInfo GetSubsidiaryDtoProperty(string name)
      {
         return SubsidiaryDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> divisionDtoProperties;
      public static List<PropertyInfo> DivisionDtoProperties
      {
         get
         {
            // On first read the field is null, so the right side of ?? runs GetProperties and
            // stores the list; the assignment expression then yields that same list. Later reads
            // return the stored field, which is the same behaviour as the if-based getters above.
            return divisionDtoProperties ?? (divisionDtoProperties = typeof(DivisionDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetDivisionDtoProperty(string name)
      {
         return DivisionDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> userDtoProperties;
      public static List<PropertyInfo> UserDtoProperties
      {
         get
         {
            // Reflects UserDto with the same null-coalescing lazy fill.
            return userDtoProperties ?? (userDtoProperties = typeof(UserDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetUserDtoProperty(string name)
      {
         return UserDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> workTypeDtoProperties;
      public static List<PropertyInfo> WorkTypeDtoProperties
      {
         get
         {
            // The list named for work types reflects WorkTypeLookupDto.
            return workTypeDtoProperties ?? (workTypeDtoProperties = typeof(WorkTypeLookupDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetWorkTypeDtoProperty(string name)
      {
         return WorkTypeDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> auditFieldsDtoProperties;
      public static List<PropertyInfo> AuditFieldsDtoProperties
      {
         get
         {
            // Reflects AuditFieldsDto. No dedicated lookup method sits next to it, so a name can
            // be resolved against it through GetPropertyByName.
            return auditFieldsDtoProperties ?? (auditFieldsDtoProperties = typeof(AuditFieldsDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetAddressObjDtoProperty(string name)
      {
         // Searches the AddressObjDto list declared just below; its getter fills the list on first
         // use.
         return AddressObjDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> addressObjDtoProperties;
      public static List<PropertyInfo> AddressObjDtoProperties
      {
         get
         {
            return addressObjDtoProperties ?? (addressObjDtoProperties = typeof(AddressObjDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetProjectListingDtoProperty(string name)
      {
         // Searches the ProjectListingDto list declared just below.
         return ProjectListingDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> projectListingDtoProperties;
      public static List<PropertyInfo> ProjectListingDtoProperties
      {
         get
         {
            return projectListingDtoProperties ?? (projectListingDtoProperties = typeof(ProjectListingDto).GetProperties().ToList());
         }
      }

      private static List<PropertyInfo> changeLogDtoProperties;
      public static List<PropertyInfo> ChangeLogDtoProperties
      {
         get
         {
            // Reflects ChangeLogDto; GetChangeLogDtoProperties returns one PropertyInfo despite
            // its plural name.
            return changeLogDtoProperties ?? (changeLogDtoProperties = typeof(ChangeLogDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetChangeLogDtoProperties(string name)
      {
         return ChangeLogDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> changeLogCostCodeDtoProperties;
      public static List<PropertyInfo> ChangeLogCostCodeDtoProperties
      {
         get
         {
            // Reflects ChangeLogCostCodeDto.
            return changeLogCostCodeDtoProperties ?? (changeLogCostCodeDtoProperties = typeof(ChangeLogCostCodeDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetChangeLogCostCodeDtoProperties(string name)
      {
         return ChangeLogCostCodeDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> costCodeDtoProperties;
      public static List<PropertyInfo> CostCodeDtoProperties
      {
         get
         {
            // Reflects CostCodeLookupDto; the lookup for this list is GetCostCodeDtoProperty,
            // further down after the status-type members.
            return costCodeDtoProperties ?? (costCodeDtoProperties = typeof(CostCodeLookupDto).GetProperties().ToList());
         }
      }

      private static List<PropertyInfo> changeLogStatusTypeDtoProperties;

      public static PropertyInfo GetChangeLogStatusTypeDtoProperty(string name)
      {
         // Reads the ChangeLogStatusTypeLookupDto list from the property declared just below.
         return ChangeLogStatusTypeDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> ChangeLogStatusTypeDtoProperties
      {
         get
         {
            return changeLogStatusTypeDtoProperties ?? (changeLogStatusTypeDtoProperties = typeof(ChangeLogStatusTypeLookupDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetCostCodeDtoProperty(string name)
      {
         // Searches the CostCodeLookupDto list filled by CostCodeDtoProperties above.
         return CostCodeDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> feedbackDtoProperties;

      public static List<PropertyInfo> FeedbackDtoProperties
      {
         get
         {
            // Reflects FeedbackDto.
            return feedbackDtoProperties ?? (feedbackDtoProperties = typeof(FeedbackDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetFeedbackDtoProperty(string name)
      {
         return FeedbackDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> entityChangeTrackerDtoProperties;

      public static List<PropertyInfo> EntityChangeTrackerDtoProperties
      {
         get
         {
            // Reflects EntityChangeTrackerDto. No name lookup is declared beside it, so
            // GetPropertyByName is the way to search it by name.
            return entityChangeTrackerDtoProperties ?? (entityChangeTrackerDtoProperties = typeof(EntityChangeTrackerDto).GetProperties().ToList());
         }
      }

      private static List<PropertyInfo> projectMinorityParticipationGoalDtoProperties;

      public static List<PropertyInfo> ProjectMinorityParticipationGoalDtoProperties
      {
         get
         {
            // Reflects ProjectMinorityParticipationGoalDto.
            return projectMinorityParticipationGoalDtoProperties ?? (projectMinorityParticipationGoalDtoProperties = typeof(ProjectMinorityParticipationGoalDto).GetProperties().ToList());
         }

      }

      public static PropertyInfo GetProjectMinorityParticipationGoalDtoProperty(string name)
      {
         return ProjectMinorityParticipationGoalDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> chartSettingsDtoProperties;

      public static List<PropertyInfo> ChartSettingsDtoProperties
      {
         get
         {
            // Reflects ChartSettings from the owned-types namespace rather than a DTO type, even
            // though the members are named as a DTO list.
            return chartSettingsDtoProperties ?? (chartSettingsDtoProperties = typeof(MELVATIA.Common.OwnedTypes.ChartSettings).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetChartSettingsDtoProperty(string name)
      {
         return ChartSettingsDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> outputsFilterDtoProperties;

      public static List<PropertyInfo> OutputsFilterDtoProperties
      {
         get
         {
            // Reflects OutputsFilterDto.
            return outputsFilterDtoProperties ?? (outputsFilterDtoProperties = typeof(OutputsFilterDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetOutputsFilterDtoProperty(string name)
      {
         return OutputsFilterDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> actionFlagLineItemDtoProperties;

      public static PropertyInfo GetActionFlagLineItemDtoProperty(string name)
      {
         // Reads ActionFlagLineItemDtoProperties, whose getter is declared a few members below.
         return ActionFlagLineItemDtoProperties.Single(w => w.Name == name);
      }

      /// <summary>
      /// Backing field for CompositeRateDtoProperties, declared further down after the action-flag
      /// list.
      /// </summary>
      private static List<PropertyInfo> compositeRateDtoProperties;

      public static List<PropertyInfo> ActionFlagLineItemDtoProperties
      {
         get
         {
            // Reflects ActionFlagLineItemDto.
            return actionFlagLineItemDtoProperties ?? (actionFlagLineItemDtoProperties = typeof(ActionFlagLineItemDto).GetProperties().ToList());
         }
      }

      public static List<PropertyInfo> CompositeRateDtoProperties
      {
         get
         {
            // Reflects CompositeRateDto; GetCompositeRateDtoProperties returns a single match.
            return compositeRateDtoProperties ?? (compositeRateDtoProperties = typeof(CompositeRateDto).GetProperties().ToList());
         }
      }

      public static PropertyInfo GetCompositeRateDtoProperties(string name)
      {
         return CompositeRateDtoProperties.Single(w => w.Name == name);
      }

      /// <summary>
      /// Searches any list, cached or not, with the same rule as the fixed lookups: exactly one
      /// entry must carry the name, or Single throws InvalidOperationException. Example:
      /// GetPropertyByName(AuditFieldsDtoProperties, name) covers a list that has no dedicated
      /// lookup.
      /// </summary>
      public static PropertyInfo GetPropertyByName(List<PropertyInfo> properties, string name)
      {
         return properties.Single(w => w.Name == name);
      }

      /// <summary>
      /// Picks a display label by precedence: a non-blank Description beats a non-blank Display
      /// Name, which beats the raw property name. Example: with [Display(Name = "Start")] and
      /// [Description("Start Date")] the result is "Start Date"; with only the Display attribute it
      /// is "Start"; with neither it is the property's own name.
      /// </summary>
      public static string GetLabelName(PropertyInfo propertyInfo)
      {
         string label = propertyInfo.Name;
         DisplayAttribute displayAttribute = propertyInfo.GetCustomAttribute<DisplayAttribute>();
         // A null, empty or whitespace-only Name counts as absent, so the label stays the property
         // name.
         if (displayAttribute != null && !string.IsNullOrWhiteSpace(displayAttribute.Name))
         {
            label = displayAttribute.Name;
         }
         // Checked after DisplayAttribute on purpose, so that a non-blank Description overwrites
         // whatever the Display step chose.
         DescriptionAttribute descriptionAttribute = propertyInfo.GetCustomAttribute<DescriptionAttribute>();
         if (descriptionAttribute != null && !string.IsNullOrWhiteSpace(descriptionAttribute.Description))
         {
            label = descriptionAttribute.Description;
         }

         return label;
      }

      /// <summary>
      /// Extension on any property list. isShortName sends the found property to GetLabelShortName
      /// instead of GetLabelName; both return a plain string.
      /// </summary>
      public static string GetLabelName(this List<PropertyInfo> properties, string propertyToGet, bool isShortName = false)
      {
         // Find returns null when nothing matches instead of throwing, which is what lets the
         // explicit ArgumentException below run. With duplicate names, Find takes the first entry,
         // whereas the Get...Property lookups throw.
         PropertyInfo objPropInfo = properties.Find(p => p.Name == propertyToGet);
         if (objPropInfo == null)
         {
            // The exception message is the parameter's name text, not the name that was searched
            // for.
            throw new ArgumentException("propertyToGet");
         }
         else if (isShortName)
         {
            return GetLabelShortName(objPropInfo);
         }
         else
         {
            return GetLabelName(objPropInfo);
         }
      }

      /// <summary>
      /// The short label comes from a non-blank Display ShortName; otherwise it is the full label
      /// chosen by GetLabelName.
      /// </summary>
      public static string GetLabelShortName(PropertyInfo propertyInfo)
      {
         string label = propertyInfo.Name;
         DisplayAttribute displayAttribute = propertyInfo.GetCustomAttribute<DisplayAttribute>();
         if (displayAttribute != null && !string.IsNullOrWhiteSpace(displayAttribute.ShortName))
         {
            label = displayAttribute.ShortName;
         }
         else
         {
            // Because the fallback applies the full precedence rule, a Description or Display Name
            // can become the short label. Example: [Display(Name = "Start")] with no ShortName
            // gives "Start", and adding [Description("Start Date")] gives "Start Date".
            label = GetLabelName(propertyInfo);
         }
         return label;
      }

      /// <summary>
      /// A property counts as required when it carries RequiredAttribute or when its type is a
      /// value type that cannot hold null; a null PropertyInfo yields false instead of throwing.
      /// </summary>
      public static bool IsRequired(PropertyInfo propertyInfo)
      {
         if (propertyInfo == null)
         {
            return false;
         }

         var requiredAttributes = propertyInfo.GetCustomAttributes(typeof(RequiredAttribute), true);

         // Any RequiredAttribute found is enough, whatever its settings such as AllowEmptyStrings.
         if (requiredAttributes.Length > 0)
         {
            return true;
         }

         // Value types get no null state unless wrapped in Nullable, so they count as required
         // without the attribute. Example: int or DateTime gives true; int? gives false because
         // GetUnderlyingType returns int, not null; string gives false unless [Required] is
         // present, since it is a reference type.
         if (propertyInfo.PropertyType.IsValueType && Nullable.GetUnderlyingType(propertyInfo.PropertyType) == null)
         {
            return true;
         }

         return false;
      }

      /// <summary>
      /// Per-Type cache used by GetPropertyInfos and GetDtoProperty&lt;T&gt;. ConcurrentDictionary
      /// lets readers and adders run at the same time without an outer lock.
      /// </summary>
      private static ConcurrentDictionary<Type, List<PropertyInfo>> propertyInfos = new ConcurrentDictionary<Type, List<PropertyInfo>>();

      public static List<PropertyInfo> GetPropertyInfos(Type type)
      {
         // Creates a new, empty dictionary if the field is null, so the lookup below does not
         // dereference null.
         if (propertyInfos == null)
         {
            propertyInfos = new ConcurrentDictionary<Type, List<PropertyInfo>>();
         }

         // Check and add are two separate steps. If another thread adds the same Type in between,
         // TryAdd returns false and keeps the list already stored, and the indexer below returns
         // that one.
         if (!propertyInfos.ContainsKey(type))
         {
            propertyInfos.TryAdd(type, type.GetProperties().ToList());
         }

         // The key is present here because it was either found or just added, and nothing in this
         // class removes entries.
         return propertyInfos[type];
      }

      /// <summary>
      /// Works for any T through the dictionary cache instead of a dedicated field. A missing name
      /// throws an Exception that names both the property and the type, while more than one match
      /// still throws InvalidOperationException from SingleOrDefault.
      /// </summary>
      public static PropertyInfo GetDtoProperty<T>(string name)
      {
         var originalPropInfo = GetPropertyInfos(typeof(T)).SingleOrDefault(w => w.Name == name);

         if (originalPropInfo == null)
         {
            // Example: GetDtoProperty<UserDto>("Foo") on a type with no Foo property throws with
            // the message "Property Foo not found in UserDto".
            throw new Exception("Property " + name + " not found in " + typeof(T).Name);
         }
         return originalPropInfo;
      }

      private static List<PropertyInfo> jpacProjectDtoProperties;
      public static PropertyInfo GetJPACProjectDtoProperty(string name)
      {
         // Searches the combined JPAC list below, so a name may resolve to a property of either
         // the JPAC ProjectDto or ProjectData.
         return JPACProjectDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> JPACProjectDtoProperties
      {
         get
         {
            if (jpacProjectDtoProperties == null)
            {
               // Fully qualified to reflect the JPAC ProjectDto, as distinct from the PnB and TPAC
               // ProjectDto types used elsewhere in this class.
               var properties = typeof(MELVATIA.Infrastructure.Dtos.JPAC.ProjectDto).GetProperties().ToList();
               // Appends the JPAC ProjectData properties after the DTO's. As with the company
               // list, a name present in both types makes the lookup throw, and a PropertyInfo
               // from this part needs a ProjectData instance for GetValue.
               properties.AddRange(typeof(Model.JPAC.SerializedObjects.ProjectData).GetProperties());
               jpacProjectDtoProperties = properties;
            }

            return jpacProjectDtoProperties;
         }
      }

      private static List<PropertyInfo> wbsDtoProperties;
      public static PropertyInfo GetWBSDtoProperty(string name)
      {
         return WBSDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> WBSDtoProperties
      {
         get
         {
            // Reflects WBSDto.
            return wbsDtoProperties ?? (wbsDtoProperties = typeof(WBSDto).GetProperties().ToList());
         }
      }


      private static List<PropertyInfo> wbsTaskDtoProperties;
      public static PropertyInfo GetWBSTaskDtoProperty(string name)
      {
         return WBSTaskDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> WBSTaskDtoProperties
      {
         get
         {
            // Reflects WBSTaskDto, a separate list from WBSDto.
            return wbsTaskDtoProperties ?? (wbsTaskDtoProperties = typeof(WBSTaskDto).GetProperties().ToList());
         }
      }

      private static List<PropertyInfo> pnbProjectDtoProperties;
      public static PropertyInfo GetPnbProjectDtoProperty(string name)
      {
         return PnbProjectDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> PnbProjectDtoProperties
      {
         get
         {
            if (pnbProjectDtoProperties == null)
            {
               // Reflects the PnB ProjectDto, a different type from the JPAC and TPAC ProjectDto
               // lists, so names resolve only against its properties.
               pnbProjectDtoProperties = typeof(MELVATIA.Infrastructure.Dtos.PnB.ProjectDto).GetProperties().ToList();
            }

            return pnbProjectDtoProperties;
         }
      }

      private static List<PropertyInfo> createProposalDtoProperties;
      public static PropertyInfo GetCreateProposalDtoProperty(string name)
      {
         return CreateProposalDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> CreateProposalDtoProperties
      {
         get
         {
            if (createProposalDtoProperties == null)
            {
               // Reflects CreateProposalDto.
               createProposalDtoProperties = typeof(CreateProposalDto).GetProperties().ToList();
            }

            return createProposalDtoProperties;
         }
      }

      private static List<PropertyInfo> biddingDtoProperties;
      public static PropertyInfo GetBiddingDtoProperty(string name)
      {
         return BiddingDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> BiddingDtoProperties
      {
         get
         {
            if (biddingDtoProperties == null)
            {
               // Reflects BiddingDto.
               biddingDtoProperties = typeof(BiddingDto).GetProperties().ToList();
            }

            return biddingDtoProperties;
         }
      }

      private static List<PropertyInfo> burnDownReportFilterProperties;
      public static PropertyInfo GetBurnDownReportFilterProperty(string name)
      {
         return BurnDownReportFilterProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> BurnDownReportFilterProperties
      {
         get
         {
            if (burnDownReportFilterProperties == null)
            {
               // Reflects BurnDownReportFiltersDto.
               burnDownReportFilterProperties = typeof(BurnDownReportFiltersDto).GetProperties().ToList();
            }

            return burnDownReportFilterProperties;
         }
      }

      private static List<PropertyInfo> proposalDtoProperties;

      public static List<PropertyInfo> ProposalDtoProperties
      {
         get
         {
            if (proposalDtoProperties == null)
            {
               // Reflects ProposalDto.
               proposalDtoProperties = typeof(ProposalDto).GetProperties().ToList();
            }
            return proposalDtoProperties;
         }
      }
      public static PropertyInfo GetProposalDtoProperty(string name)
      {
         return ProposalDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> proposalVersionChangeDtoProperties;
      public static List<PropertyInfo> ProposalVersionChangeDtoProperties
      {
         get
         {
            if (proposalVersionChangeDtoProperties == null)
            {
               // Reflects ProposalVersionChangeDto.
               proposalVersionChangeDtoProperties = typeof(ProposalVersionChangeDto).GetProperties().ToList();
            }

            return proposalVersionChangeDtoProperties;
         }
      }
      public static PropertyInfo GetProposalVersionChangeDtoProperty(string name)
      {
         return ProposalVersionChangeDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> burnDownReportItemDtoProperties;

      public static PropertyInfo GetBurnDownReportItemDtoProperty(string name)
      {
         // Reads the BurnDownReportItemDto list declared just below.
         return BurnDownReportItemDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> BurnDownReportItemDtoProperties
      {
         get
         {
            if (burnDownReportItemDtoProperties == null)
            {
               // Reflects BurnDownReportItemDto, separate from the filters list above.
               burnDownReportItemDtoProperties = typeof(BurnDownReportItemDto).GetProperties().ToList();
            }

            return burnDownReportItemDtoProperties;
         }
      }

      private static List<PropertyInfo> accountingDtoProperties;
      public static List<PropertyInfo> AccountingDtoProperties
      {
         get
         {
            if (accountingDtoProperties == null)
            {
               // Reflects AccountingDto; GetAccountingDtoProperties returns a single match.
               accountingDtoProperties = typeof(AccountingDto).GetProperties().ToList();
            }

            return accountingDtoProperties;
         }
      }

      public static PropertyInfo GetAccountingDtoProperties(string name)
      {
         return AccountingDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> bidLostReasonDtoProperties;
      public static List<PropertyInfo> BidLostReasonDtoProperties
      {
         get
         {
            if (bidLostReasonDtoProperties == null)
            {
               // Reflects BidLostReasonLookupDto.
               bidLostReasonDtoProperties = typeof(BidLostReasonLookupDto).GetProperties().ToList();
            }

            return bidLostReasonDtoProperties;
         }
      }

      public static PropertyInfo GetBidLostReasonDtoProperty(string name)
      {
         return BidLostReasonDtoProperties.Single(w => w.Name == name);
      }

      private static List<PropertyInfo> tpacProjectDtoProperties;
      public static PropertyInfo GetTPACProjectDtoProperty(string name)
      {
         return TPACProjectDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> TPACProjectDtoProperties
      {
         get
         {
            if (tpacProjectDtoProperties == null)
            {
               // Reflects the TPAC ProjectDto, kept apart from the JPAC and PnB ProjectDto lists.
               tpacProjectDtoProperties = typeof(MELVATIA.Infrastructure.Dtos.TPAC.ProjectDto).GetProperties().ToList();
            }

            return tpacProjectDtoProperties;
         }
      }

      private static List<PropertyInfo> singlePointOfReviewScheduleDtoProperties;
      public static PropertyInfo GetSinglePointOfReviewScheduleDtoProperty(string name)
      {
         return SinglePointOfReviewScheduleDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> SinglePointOfReviewScheduleDtoProperties
      {
         get
         {
            if (singlePointOfReviewScheduleDtoProperties == null)
            {
               // Reflects ProjectSinglePointOfReviewScheduleDto.
               singlePointOfReviewScheduleDtoProperties = typeof(ProjectSinglePointOfReviewScheduleDto).GetProperties().ToList();
            }

            return singlePointOfReviewScheduleDtoProperties;
         }
      }

      private static List<PropertyInfo> singlePointOfReviewDtoProperties;
      public static PropertyInfo GetSinglePointOfReviewDtoProperties(string name)
      {
         // Searches the combined list below, so a name may resolve to a property of
         // ProjectSinglePointOfReviewDto or of SinglePointOfReviewData.
         return SinglePointOfReviewDtoProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> SinglePointOfReviewDtoProperties
      {
         get
         {
            if (singlePointOfReviewDtoProperties == null)
            {
               // Starts with the DTO's properties, and the next line appends
               // SinglePointOfReviewData's.
               var properties = typeof(ProjectSinglePointOfReviewDto).GetProperties().ToList();
               // A name present in both types makes the lookup above throw. A PropertyInfo from
               // this appended part needs a SinglePointOfReviewData instance when its value is
               // read or written.
               properties.AddRange(typeof(SinglePointOfReviewData).GetProperties().ToList());
               singlePointOfReviewDtoProperties = properties;
            }

            return singlePointOfReviewDtoProperties;
         }
      }

      private static List<PropertyInfo> singlePointOfReviewCostCodeProperties;
      public static PropertyInfo GetSinglePointOfReviewCostCodeProperties(string name)
      {
         return SinglePointOfReviewCostCodeProperties.Single(w => w.Name == name);
      }

      public static List<PropertyInfo> SinglePointOfReviewCostCodeProperties
      {
         get
         {
            if (singlePointOfReviewCostCodeProperties == null)
            {
               // Reflects SinglePointOfReviewCostCode; GetSinglePointOfReviewCostCodeProperties
               // returns one match despite its plural name.
               singlePointOfReviewCostCodeProperties = typeof(SinglePointOfReviewCostCode).GetProperties().ToList();
            }

            return singlePointOfReviewCostCodeProperties;
         }
      }
   }
}
