/*
 * One ranking row with rank, record in two forms, racer type.
 */
namespace Zenletia.Model
{
    public class GrandPrixSingleRanking
    {
        public int rank;
        public double record;
        public string recordString;
        public GrandPrixRacerType racerType;
    }
}
