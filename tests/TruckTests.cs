using GTA;
using GTA.Math;
using Xunit;

namespace Tests
{
    /// <summary>The truck's jobs outside.</summary>
    public class TruckTests : Play
    {
        [Fact]
        public void TruckSpawnsNearItsSpotAndIsRemovedFarAway()
        {
            Do("move 2300 3200 47");
            Vehicle cab = Find(VehicleHash.Hauler2);
            Vehicle trailer = Find(VehicleHash.TrailerLarge);
            Assert.Equal(new Vector3(2347, 3219, 47), cab.Position);
            Assert.Equal(new Vector3(2347, 3229, 47), trailer.Position);
            Assert.Same(cab, trailer.TowedBy);
            Assert.Equal(2, World.Vehicles.Count);
            Do("move 2000 3000 47");
            Assert.Empty(World.Vehicles);
            Do("move 2300 3200 47");
            Assert.Equal(2, World.Vehicles.Count);
        }
    }
}
