/*
 * Turns a JSON error body into a typed error. The body holds a Message string and a ModelState map
 * of field names to error arrays, and each field becomes one ModelStateItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Elnorex.Services.CloudApi.Models
{
    public class ModelStateError
    {
        public string Message { get; private set; }
        public ModelStateItem[] ModelState { get; private set; }

        public static ModelStateError CreateFromJSON(string json)
        {
            // Any exception during parsing, such as malformed JSON, makes this return null.
            try
            {
                // The anonymous example only fixes the target shape; its values are discarded.
                var example = new {
                    Message = "",
                    ModelState = new Dictionary<string, string[]>()
                };

                var result = JsonConvert.DeserializeAnonymousType(json, example);
                
                // A JSON null body yields an object with null Message and ModelState, not null.
                return new ModelStateError
                {
                    Message = result?.Message,
                    ModelState = result?.ModelState?.Select(s => new ModelStateItem
                    {
                        Name = s.Key,
                        Errors = s.Value
                    }).ToArray()
                };
            }
            catch (Exception ex)
            {
                return null;
            }

        }
    }

    public class ModelStateItem
    {
        public string Name { get; set; }
        public string[] Errors { get; set; }
    }
}
