/*
 * ProductManager imports Chaos.NotificationManager.Views, the views assembly's name, where no type
 * lives: the namespace is declared here so that the import resolves.
 */
namespace Chaos.NotificationManager.Views
{
}
