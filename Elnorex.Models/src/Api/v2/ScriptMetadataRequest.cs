/*
 * Request body describing a script by path, owning organization, title, description and global
 * flag; Path and GlobalScript carry DataAnnotations Required attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api.v2
{
    public class ScriptMetadataRequest
    {
        [Required]
        public string Path { get; set; }
        public Guid OrganizationGuid { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        [Required]
        public bool GlobalScript { get; set; }
    }
}
