/*
 * Holds the template parts the room-type combo box works with and decides which room types it
 * recommends for a building type. The group item is read-only, so it is assigned once during
 * construction. The search box, popup and clear button are nullable fields, so any code using them
 * has to check them first. The recommendation table is static and depends only on the building
 * type passed in.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Eltador.AvaloniaTheme;
using Eltador.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

// The template parts the combo box uses, and the room types it recommends for a building type.
public partial class RoomTypeComboBox
{
    private readonly ComboBoxItem _recommendedGroup;
    /// <summary>
    /// Each of these three may be null, so it must be null-checked before use.
    /// </summary>
    private SearchBox? _searchBox;
    private Popup? _popup;
    private Button? _clearButton;

    /// <summary>
    /// Maps each listed building type to a fixed set of room types. A null type, or one with no arm
    /// here, falls to the discard case and gets an empty sequence, never null. For example, Office
    /// yields six types, PrivateOffice first and Storage last.
    /// </summary>
    private static IEnumerable<RoomType> GetRecommendedRooms(BuildingType? buildingType) => buildingType switch
    {
        BuildingType.SingleFamily or BuildingType.MultiFamily =>
            [RoomType.LivingRoom, RoomType.Kitchen, RoomType.OpenPlanLivingKitchen, RoomType.Bedroom, RoomType.Bathroom, RoomType.Corridor, RoomType.Storage],
        BuildingType.Office =>
            [RoomType.PrivateOffice, RoomType.OpenPlanOffice, RoomType.MeetingRoom, RoomType.Corridor, RoomType.Restroom, RoomType.Storage],
        BuildingType.SchoolOrUniversity =>
            [RoomType.Classroom, RoomType.Laboratory, RoomType.Library, RoomType.Auditorium, RoomType.Corridor, RoomType.Restroom],
        BuildingType.Hospital =>
            [RoomType.PatientRoom, RoomType.ExaminationRoom, RoomType.OperatingRoom, RoomType.Pharmacy, RoomType.Corridor, RoomType.Restroom],
        BuildingType.Dining =>
            [RoomType.DiningArea, RoomType.FoodPreparationArea, RoomType.Kitchen, RoomType.Restroom, RoomType.Storage],
        BuildingType.HotelOrMotel =>
            [RoomType.GuestRoom, RoomType.Lounge, RoomType.DiningArea, RoomType.Laundry, RoomType.Corridor, RoomType.Restroom],
        BuildingType.ManufacturingFacility =>
            [RoomType.Workshop, RoomType.Storage, RoomType.Mechanical, RoomType.PrivateOffice, RoomType.Restroom],
        BuildingType.Retail =>
            [RoomType.RetailSpace, RoomType.DressingRoom, RoomType.Storage, RoomType.Restroom],
        BuildingType.SportsArena =>
            [RoomType.SportArena, RoomType.FitnessCenter, RoomType.DressingRoom, RoomType.Restroom, RoomType.Corridor],
        BuildingType.Warehouse =>
            [RoomType.Storage, RoomType.Parking, RoomType.PrivateOffice, RoomType.Restroom],
        BuildingType.Transportation =>
            [RoomType.Atrium, RoomType.Lounge, RoomType.Parking, RoomType.Corridor, RoomType.Restroom],
        _ => [],
    };
}
