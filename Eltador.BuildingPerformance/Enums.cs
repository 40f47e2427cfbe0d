namespace Eltador.BuildingPerformance;

/// <summary>The use of the whole building, chosen in the project settings.</summary>
public enum BuildingType
{
    SingleFamily,
    MultiFamily,
    Office,
    SchoolOrUniversity,
    Hospital,
    Dining,
    HotelOrMotel,
    ManufacturingFacility,
    Retail,
    SportsArena,
    Warehouse,
    Transportation,
}

/// <summary>The climate zone of the project's location.</summary>
public enum ClimateZone
{
    ExtremelyHot,
    VeryHot,
    Hot,
    Warm,
    Mixed,
    Cool,
    Cold,
    VeryCold,
    Arctic,
}

/// <summary>The use of one room; it sets the room's comfort goals and internal gains.</summary>
public enum RoomType
{
    Atrium,
    Auditorium,
    ReligiousFacility,
    SportArena,
    Bank,
    MeetingRoom,
    Corridor,
    DiningArea,
    Mechanical,
    FoodPreparationArea,
    GuestRoom,
    Classroom,
    Laboratory,
    Laundry,
    Lounge,
    PrivateOffice,
    OpenPlanOffice,
    Parking,
    Pharmacy,
    Restroom,
    Stairwell,
    Storage,
    Workshop,
    ExhibitionSpace,
    Dormitory,
    FitnessCenter,
    ExaminationRoom,
    OperatingRoom,
    PatientRoom,
    Library,
    DressingRoom,
    RetailSpace,
    Kitchen,
    LivingRoom,
    OpenPlanLivingKitchen,
    Bathroom,
    Bedroom,
}
