/*
 * Groups three Version values: Product, ElevationFW and ElevationSDK.
 */
using System;

namespace GarroLix.Contracts
{
    public class ProductVersion
    {
        public Version Product { get; set; }
        public Version ElevationFW { get; set; }
        public Version ElevationSDK { get; set; }
    }
}
