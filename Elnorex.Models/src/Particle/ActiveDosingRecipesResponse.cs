/*
 * Two payload shapes that each hold a collection of dosing recipe states and a timestamp. One
 * keeps the timestamp as a DateTime and the other as an unsigned integer, and both start with an
 * empty list.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Particle
{
    public class ActiveDosingRecipesResponse
    {
        public ActiveDosingRecipesResponse()
        {
            r = new List<DosingRecipeState>();
        }
        public IEnumerable<DosingRecipeState> r { get; set; }
        public DateTime ts { get; set; }
    }

    public class ActiveDosingRecipesDeviceResponse
    {
        public ActiveDosingRecipesDeviceResponse()
        {
            r = new List<DosingRecipeState>();
        }
        public IEnumerable<DosingRecipeState> r { get; set; }
        public uint ts { get; set; }
    }
}
