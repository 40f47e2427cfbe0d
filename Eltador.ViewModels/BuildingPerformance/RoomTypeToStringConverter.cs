using Eltador.BuildingPerformance;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>The display name of a room type (the unknown type's for anything else).</summary>
public static class RoomTypeToStringConverter
{
    public static string Convert(object? value) => value switch
    {
        RoomType.Atrium => Localization.BuildingPerformance.ThermalComfort_AtriumOrLobbyRoomType,
        RoomType.Auditorium => Localization.BuildingPerformance.ThermalComfort_AuditoriumRoomType,
        RoomType.ReligiousFacility => Localization.BuildingPerformance.ThermalComfort_ReligiousFacilityRoomType,
        RoomType.SportArena => Localization.BuildingPerformance.ThermalComfort_SportArenaRoomType,
        RoomType.Bank => Localization.BuildingPerformance.ThermalComfort_BankSaloonRoomType,
        RoomType.MeetingRoom => Localization.BuildingPerformance.ThermalComfort_MeetingRoomRoomType,
        RoomType.Corridor => Localization.BuildingPerformance.ThermalComfort_CorridorRoomType,
        RoomType.DiningArea => Localization.BuildingPerformance.ThermalComfort_DiningAreaRoomType,
        RoomType.Mechanical => Localization.BuildingPerformance.ThermalComfort_MechanicalRoomRoomType,
        RoomType.FoodPreparationArea => Localization.BuildingPerformance.ThermalComfort_FoodPreparationAreaRoomType,
        RoomType.GuestRoom => Localization.BuildingPerformance.ThermalComfort_GuestRoomRoomType,
        RoomType.Classroom => Localization.BuildingPerformance.ThermalComfort_ClassroomRoomType,
        RoomType.Laboratory => Localization.BuildingPerformance.ThermalComfort_LaboratoryRoomType,
        RoomType.Laundry => Localization.BuildingPerformance.ThermalComfort_LaundryRoomRoomType,
        RoomType.Lounge => Localization.BuildingPerformance.ThermalComfort_LoungeRoomType,
        RoomType.PrivateOffice => Localization.BuildingPerformance.ThermalComfort_PrivateOfficeRoomType,
        RoomType.OpenPlanOffice => Localization.BuildingPerformance.ThermalComfort_OpenPlanOfficeRoomType,
        RoomType.Parking => Localization.BuildingPerformance.ThermalComfort_InternalParkingRoomType,
        RoomType.Pharmacy => Localization.BuildingPerformance.ThermalComfort_PharmacyRoomType,
        RoomType.Restroom => Localization.BuildingPerformance.ThermalComfort_RestroomRoomType,
        RoomType.Stairwell => Localization.BuildingPerformance.ThermalComfort_StairwellRoomType,
        RoomType.Storage => Localization.BuildingPerformance.ThermalComfort_StorageRoomRoomType,
        RoomType.Workshop => Localization.BuildingPerformance.ThermalComfort_WorkshopRoomType,
        RoomType.ExhibitionSpace => Localization.BuildingPerformance.ThermalComfort_ExhibitionSpaceRoomType,
        RoomType.Dormitory => Localization.BuildingPerformance.ThermalComfort_DormitoryRoomType,
        RoomType.FitnessCenter => Localization.BuildingPerformance.ThermalComfort_FitnessCenterRoomType,
        RoomType.ExaminationRoom => Localization.BuildingPerformance.ThermalComfort_ExaminationRoomRoomType,
        RoomType.OperatingRoom => Localization.BuildingPerformance.ThermalComfort_OperatingRoomRoomType,
        RoomType.PatientRoom => Localization.BuildingPerformance.ThermalComfort_PatientRoomRoomType,
        RoomType.Library => Localization.BuildingPerformance.ThermalComfort_LibraryRoomType,
        RoomType.DressingRoom => Localization.BuildingPerformance.ThermalComfort_DressingRoomRoomType,
        RoomType.RetailSpace => Localization.BuildingPerformance.ThermalComfort_RetailSpaceRoomType,
        RoomType.Kitchen => Localization.BuildingPerformance.ThermalComfort_KitchenRoomType,
        RoomType.LivingRoom => Localization.BuildingPerformance.ThermalComfort_LivingRoomRoomType,
        RoomType.OpenPlanLivingKitchen => Localization.BuildingPerformance.ThermalComfort_OpenPlanLivingKitchenRoomType,
        RoomType.Bathroom => Localization.BuildingPerformance.ThermalComfort_BathroomRoomType,
        RoomType.Bedroom => Localization.BuildingPerformance.ThermalComfort_BedroomRoomType,
        _ => Localization.BuildingPerformance.ThermalComfort_UnknownRoomType,
    };
}
