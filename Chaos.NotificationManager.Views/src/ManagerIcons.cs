/*
 * Lists icon choices as a plain enum, numbered implicitly from zero in declaration order.
 */
namespace Chaos.NotificationManager;

public enum ManagerIcons
{
	/// <summary>
	/// This is zero, so it is the default value; inserting or reordering members renumbers the
	/// later ones, but appending at the end does not.
	/// </summary>
	LicenseWarning,
	Update,
	Training,
	Webinar,
	LogoChaos,
	LogoChaosC,
	LogoChaosLicense,
	LogoVRay,
	LogoCorona,
	LogoEltador,
	LogoEltadorImpact,
	LogoCosmos,
	LogoCylindo,
	LogoEnvision,
	LogoPhoenix,
	LogoPlayer,
	LogoAnima,
	LogoVantage,
	LogoScatter,
	LogoCloudMobile,
	LogoCloud,
	LogoScans,
	LogoVeras,
	LogoBento,
	LogoGlyph,
	LogoHelix,
	LogoMorphis,
}
