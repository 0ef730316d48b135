/*
 * Team ids: blue 0, red 1, unknown -1, two teams in total.
 */
namespace SoltaRen {
    public class Team {
        public const int kUnknownTeam = -1;
        public const int kBlueTeam = 0;
        public const int kRedTeam = 1;

        public const int kTotalTeamCount = 2;
    };
}
