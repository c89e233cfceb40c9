// Namespaces the sources import but take no type from; declaring them lets those imports resolve.
namespace RalveDex.GeometryAnalyzer.GeometryParsers.Casts.Interfaces { }
namespace RalveDex.Repository.ConnectionsRepository.Model { }
