using System;

namespace Eltador.Views.Assets
{
    // This is saved in settings files, so old entries should not be removed and positions not changed.
    [Serializable]
    public enum CustomAssetCategoryIcon
    {
        None,
        Vegetation,
        PineTree,
        Bush,
        Flower,
        Table,
        Cupboard,
        Furniture,
        TaskChair,
        Sofa,
        Accessories,
        IndoorPlants,
        Lights,
        Food,
        Animals,
        People,
        Building,
        Vehicles,
        Water,
        Shopping,
        Electronics,
        Healthcare,
        Fitness,
        Construction,
        /// <summary>
        /// Append new icons after this entry so that the stored positions of existing icons stay
        /// the same.
        /// </summary>
        StreetProps,
    }
}
