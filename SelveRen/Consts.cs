/*
 * Shared constants. Here, FILE_BUFFER_SIZE is the size CommClient uses to split uploads into
 * parts.
 */
namespace SelveRen
{
    public class Consts
    {
        public const int MAX_REGION_COUNT = 20;
        public const int MAX_PLAYLIST_COUNT = 20;
        public const int REPOSITORY_PLAYLIST = 0;
        public const int MAX_LAYOUT_COUNT = 20;
        
 
        public const int DEF_PORT = 6003;
        public const int DEF_SERVER_PORT = 6004;


        public const int TURNOFF_MODE_SLEEP = 0;
        public const int TURNOFF_MODE_HIBERNATE = 1;
        public const int TURNOFF_MODE_SHUTDOWN = 2;
        public const int TURNOFF_MODE_RESTART = 3;

        public const string DEF_SERVER_ADDRESS = "server.example";

        /// <summary>
        /// 1024 × 200 = 204,800 bytes per file part and per part buffer.
        /// </summary>
        public const int FILE_BUFFER_SIZE = 1024 * 200;
    }
}
