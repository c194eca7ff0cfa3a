/*
 * One ranking row: rank, record as number and text, own-row flag, friend, pet.
 */
namespace Zenletia.Model
{
    public class GrandPrixRanking
    {
        public int rank;
        public double record;
        public string recordString;
        public bool mine;
        public LineFriend lineFriend;
        public UserPet pet;
    }
}
