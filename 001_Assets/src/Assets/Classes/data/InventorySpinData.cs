/*
 * Plain pair of an integer Id and a Quantity; the parameterless constructor leaves both at 0.
 */
using com.pellano.slingo;

namespace com.pellano.slingo.data
{
    public class InventorySpinData
    {
        public InventorySpinData()
        {
            
        }

        public InventorySpinData(int id, int quantity)
        {
            this.Id = id;
            this.Quantity = quantity;
        }
                
        public int Id
        {
            get; set;
        }

        public int Quantity
        {
            get; set;
        }
    }
}
