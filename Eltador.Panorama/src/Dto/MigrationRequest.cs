/*
 * Body that MigrateAsync posts to panorama-migration with the project, title, size, camera and
 * thumbnail bytes; the response's Location header is returned.
 */
using System;

namespace Eltador.Panorama.Dto
{
    public class MigrationRequest
    {
        public Guid DeletionGuid { get; set; }
        public string ProjectName { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public PanoramaCamera Camera { get; set; }
        public byte[] Thubmnail { get; set; }
    }
}
