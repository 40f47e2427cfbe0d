// Stand-in data for the geocoding and map-data services (outside): the places the stand-ins know,
// each with its centre, its streets and its landmarks.
using Eltador.SiteContext;

namespace Eltador.GeoServices.StandIn;

internal sealed record Place(string City, string Country, string Postcode, GeoLocation Centre, string[] Roads, string[] Landmarks);

internal static class Places
{
    public static readonly Place[] All =
    [
        new("Vienna", "Austria", "1010", new(48.2082m, 16.3738m), ["Graben", "Kärntner Straße", "Kohlmarkt", "Rotenturmstraße", "Wollzeile", "Singerstraße"], ["St. Stephen's Cathedral", "Pestsäule"]),
        new("Sofia", "Bulgaria", "1000", new(42.6977m, 23.3219m), ["Vitosha Boulevard", "Graf Ignatiev", "Rakovski", "Tsar Osvoboditel", "Shipka", "Slavyanska"], ["Alexander Nevsky Cathedral", "National Theatre"]),
        new("Prague", "Czechia", "110 00", new(50.0875m, 14.4213m), ["Celetná", "Železná", "Pařížská", "Karlova", "Husova", "Melantrichova"], ["Old Town Hall", "Týn Church"]),
        new("Berlin", "Germany", "10117", new(52.5163m, 13.3777m), ["Unter den Linden", "Friedrichstraße", "Wilhelmstraße", "Behrenstraße", "Französische Straße", "Mittelstraße"], ["Brandenburg Gate", "Reichstag"]),
        new("London", "United Kingdom", "WC2N", new(51.5080m, -0.1281m), ["Strand", "Whitehall", "Charing Cross Road", "Pall Mall", "The Mall", "Duncannon Street"], ["Nelson's Column", "National Gallery"]),
        new("Paris", "France", "75001", new(48.8606m, 2.3376m), ["Rue de Rivoli", "Rue Saint-Honoré", "Quai du Louvre", "Rue de l'Amiral de Coligny", "Rue du Louvre", "Rue de Marengo"], ["Louvre Pyramid", "Arc de Triomphe du Carrousel"]),
        new("New York", "United States", "10036", new(40.7580m, -73.9855m), ["Broadway", "7th Avenue", "West 42nd Street", "West 44th Street", "West 46th Street", "6th Avenue"], ["Times Square", "Bryant Park"]),
        new("Tokyo", "Japan", "100-0005", new(35.6812m, 139.7671m), ["Marunouchi Naka-dori", "Eiraku-cho", "Gyoko-dori", "Hibiya-dori", "Yaesu-dori", "Sakura-dori"], ["Tokyo Station", "Imperial Palace Gate"]),
        new("Sydney", "Australia", "2000", new(-33.8568m, 151.2153m), ["Macquarie Street", "Bridge Street", "Alfred Street", "Pitt Street", "George Street", "Loftus Street"], ["Opera House", "Circular Quay"]),
        new("Reykjavik", "Iceland", "101", new(64.1466m, -21.9426m), ["Laugavegur", "Skólavörðustígur", "Bankastræti", "Austurstræti", "Lækjargata", "Hverfisgata"], ["Hallgrímskirkja", "Harpa"]),
        new("Oslo", "Norway", "0150", new(59.9139m, 10.7522m), ["Karl Johans gate", "Akersgata", "Kirkegata", "Dronningens gate", "Prinsens gate", "Rådhusgata"], ["Oslo Cathedral", "Stortinget"]),
        new("Cape Town", "South Africa", "8001", new(-33.9249m, 18.4241m), ["Adderley Street", "Long Street", "Bree Street", "Strand Street", "Wale Street", "Loop Street"], ["Castle of Good Hope", "City Hall"]),
    ];
}
