/*
 * Defines the serializable message types that the client and server exchange through
 * BinaryFormatter, which rejects any type without [Serializable]. CommClient routes each response
 * to its caller's callback by CallbackID, so a response must carry its request's CallbackID. Many
 * response constructors cast the given request to the matching request type and throw
 * InvalidCastException for any other type. They copy fields from it, so the receiver can tell
 * which request was answered.
 */
using System;
using System.Collections.Generic;
using IxriTo;
using IxriTo.Enums;
using IxriTo.SQLiteTypes;
using IxriTo.XmlTypes;
using IxriTo.XmlTypes.Layout;

namespace SelveRen.Messages
{
    /// <summary>
    /// One chunk of a file upload, built by CommClient for each acknowledged part. buffer is always
    /// FILE_BUFFER_SIZE long, and only its first Size bytes are file data. PartIndex counts from 1
    /// up to PartCount.
    /// </summary>
    [Serializable]
    public class FileBodySendRequest : RequestMessageBase
    {
        public int Size { get; set; }
        public int PartIndex { get; set; }
        public int PartCount { get; set; }

        public byte[] buffer { get; set; }
    }

    /// <summary>
    /// Carries a byte buffer and exactly four RegionPlayerStatus fields, one for each numbered
    /// region slot.
    /// </summary>
    [Serializable]
    public class FilePrintScreenResponse : ResponseMessageBase
    {
        public FilePrintScreenResponse(RequestMessageBase request) : base(request)
        {
        }

        public byte[] buffer { get; set; }

        public RegionPlayerStatus region1PlayerStatus { get; set; }
        
        public RegionPlayerStatus region2PlayerStatus { get; set; }
        
        public RegionPlayerStatus region3PlayerStatus { get; set; }
        
        public RegionPlayerStatus region4PlayerStatus { get; set; }
}

    /// <summary>
    /// Acknowledges one file part. Its PartIndex tells CommClient which part arrived, and
    /// CommClient sends part PartIndex + 1 while that doesn't pass the upload's part count.
    /// CommClient also builds one locally, with HasError and the exception, when an upload's file
    /// can't be opened.
    /// </summary>
    [Serializable]
    public class FileBodySendResponse : ResponseMessageBase
    {
        public FileBodySendResponse(RequestMessageBase request) : base(request)
        {
        }
        public int PartIndex { get; set; }
        public int PartCount { get; set; }
    }

    [Serializable]
    public class FilePrintScreenRequest : RequestMessageBase
    {
        public int DataServerId { get; set; }
        public string DataServerPassword { get; set; }
    }

    [Serializable]
    public class ReportRequest : RequestMessageBase
    {
        public ReportType ReportType { get; set; }
        public string GuidId { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public int Region { get; set; }
        public int Playlist { get; set; }
    }

    [Serializable]
    public class ReportResponse : ResponseMessageBase
    {
        /// <summary>
        /// Keeps the whole request object, so it is serialized along with the response and the
        /// receiver sees the report parameters that were asked for.
        /// </summary>
        public ReportResponse(RequestMessageBase request) : base(request)
        {
            this.request = (ReportRequest)request;
        }

        public ReportRequest request { get; set; }
        public DBItem dbItem { get; set; }
        public List<IxriTo.ReportTypes.RepDBHistoryData> dbItemHistory { get; set; }
    }

    //Set the license key for the user of the application
    [Serializable]
    public class LicenseSetResponse : ResponseMessageBase
    {
        /// <summary>
        /// The empty initializer is overwritten at once by the constructor, which echoes the key
        /// from the LicenseSetRequest.
        /// </summary>
        public string LicenseKey = "";
        public LicenseSetResponse(RequestMessageBase request) : base(request)
        {
            LicenseKey = ((LicenseSetRequest)request).LicenseKey;
        }
    }
    [Serializable]
    public class LicenseSetRequest : RequestMessageBase
    {
        public string LicenseKey { get; set; }
    }


    [Serializable]
    public class GeneralConfigSetRequest : RequestMessageBase
    {
        public GeneralConfigData GeneralConfigData { get; set; }
    }

    [Serializable]
    public class GeneralConfigSetResponse : ResponseMessageBase
    {
        public GeneralConfigSetResponse(RequestMessageBase request) : base(request)
        {
        }
        public GeneralConfigData GeneralConfigData { get; set; }
    }

    [Serializable]
    public class LayoutSetResponse : ResponseMessageBase
    {
        public LayoutSetResponse(RequestMessageBase request) : base(request)
        {
        }
        public LayoutData LayoutData { get; set; }
    }
    [Serializable]
    public class LayoutSetRequest : RequestMessageBase
    {
        public LayoutData LayoutData { get; set; }
    }

    [Serializable]
    public class LayoutRequest : RequestMessageBase
    {
        public int Number { get; set; }
    }
    [Serializable]
    public class LayoutResponse : ResponseMessageBase
    {
        public LayoutResponse(RequestMessageBase request) : base(request)
        {
        }

        public LayoutData LayoutData { get; set; }
    }

    [Serializable]
    public class LogResponse : ResponseMessageBase
    {
        /// <summary>
        /// Count and OnlyErrors are get-only, so they can only be set here, from the LogRequest.
        /// BinaryFormatter still carries them because it serializes their backing fields.
        /// </summary>
        public LogResponse(RequestMessageBase request) : base(request)
        {
            LogRequest lr = (LogRequest)request;
            this.Count = lr.Count;
            this.OnlyErrors = lr.OnlyErrors;
        }

        public int Count { get; }
        public bool OnlyErrors { get; }
        public List<string> logs { get; set; }
    }
    [Serializable]
    public class LogRequest : RequestMessageBase
    {
        public int Count { get; set; }
        public bool OnlyErrors { get; set; }
    }


    [Serializable]
    public class ServerPasswordRecoverRequest : RequestMessageBase
    {
        public string Email { get; set; }
        public string LangCode { get; set; }
    }
    [Serializable]
    public class ServerPasswordRecoverResponce : ResponseMessageBase
    {
        /// <summary>
        /// Echoes the request's Email, so the reply identifies the address it concerns.
        /// </summary>
        public ServerPasswordRecoverResponce(RequestMessageBase request) : base(request)
        {
            this.Email = ((ServerPasswordRecoverRequest)request).Email;
        }

        public bool Result { get; set; }
        public string Email { get; set; }
    }
    [Serializable]
    public class ServerPasswordRecoverCodeRequest : RequestMessageBase
    {
        public string Email { get; set; }
        public string Code { get; set; }
    }
    //
    // User
    //
    [Serializable]
    public class UserPlayerDelRequest : RequestMessageBase
    {
        public int UserOid { get; set; }

        public int ServerId { get; set; }

        public string IpAddress { get; set; }

        public int IpPort { get; set; }
    }

    [Serializable]
    public class UserPlayerDelResponce : ResponseMessageBase
    {
        public UserPlayersRequest userPlayersRequest;

        public UserPlayerDelResponce(RequestMessageBase request) : base(request)
        {
        }
    }
    [Serializable]
    public class UserPlayersSetResponce : ResponseMessageBase
    {
        public UserPlayersSetRequest userPlayersSetRequest;

        /// <summary>
        /// Stores the request, so its UserOid and Players travel back with the response.
        /// </summary>
        public UserPlayersSetResponce(RequestMessageBase request) : base(request)
        {
            userPlayersSetRequest = (UserPlayersSetRequest)request;
        }

        // solo los datos de acceso
        public List<IxriTo.XmlTypes.Database.PlayerData> Players { get; set; }
    }


    [Serializable]
    public class UserPlayersSetRequest : RequestMessageBase
    {
        public int UserOid { get; set; }
        // solo id. address
        public List<IxriTo.XmlTypes.Database.PlayerData> Players { get; set; }
    }

    [Serializable]
    public class UserPlayersResponce : ResponseMessageBase
    {
        public UserPlayersRequest userPlayersRequest;
        /// <summary>
        /// Stores the request, so its UserOid travels back with the response.
        /// </summary>
        public UserPlayersResponce(RequestMessageBase request) : base(request)
        {
            userPlayersRequest = (UserPlayersRequest)request;
        }

        // solo los datos de acceso
        public List<IxriTo.XmlTypes.Database.PlayerData> Players { get; set; }
    }

    [Serializable]
    public class UserPlayersRequest : RequestMessageBase
    {
        public int UserOid { get; set; }
    }
    [Serializable]
    public class ServerUserRegisterCodeRequest : RequestMessageBase
    {
        public string Email { get; set; }
        public string Code { get; set; }
    }

    [Serializable]
    public class ServerPasswordRecoverCodeResponce : ResponseMessageBase
    {
        /// <summary>
        /// Echoes the Email from the ServerPasswordRecoverCodeRequest; the other fields are left
        /// for the responder to fill.
        /// </summary>
        public ServerPasswordRecoverCodeResponce(RequestMessageBase request) : base(request)
        {
            this.Email = ((ServerPasswordRecoverCodeRequest)request).Email;
        }

        public bool Result { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Organization { get; set; }
    }

    [Serializable]
    public class ServerUserRegisterCodeResponce : ResponseMessageBase
    {
        /// <summary>
        /// Echoes the Email from the ServerUserRegisterCodeRequest.
        /// </summary>
        public ServerUserRegisterCodeResponce(RequestMessageBase request) : base(request)
        {
            this.Email = ((ServerUserRegisterCodeRequest)request).Email;
        }

        public bool Result { get; set; }
        public string Email { get; set; }
    }

    [Serializable]
    public class ServerUserLoginRequest : RequestMessageBase
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
    }
    [Serializable]
    public class ServerUserLoginResponce : ResponseMessageBase
    {
        /// <summary>
        /// Echoes RememberMe and Email from the login request, so both come back with the reply.
        /// </summary>
        public ServerUserLoginResponce(RequestMessageBase request) : base(request)
        {
            ServerUserLoginRequest suo = (ServerUserLoginRequest)request;
            this.RememberMe = suo.RememberMe;
            this.Email = suo.Email;
        }

        public bool Result { get; set; }
        public string UserName { get; set; }
        public string Organization { get; set; }
        public int UserOid { get; set; }
        public bool RememberMe { get; set; }
        public string Email { get; set; }

        // solo los datos de acceso
        public List<IxriTo.XmlTypes.Database.PlayerData> Players { get; set; }
    }

    //
    // Playlist
    // 
    [Serializable]
    public class PlaylistDelRequest : RequestMessageBase
    {
        public IxriTo.XmlTypes.PlaylistData PlaylistData { get; set; }
    }

    [Serializable]
    public class PlaylistAddRequest : RequestMessageBase
    {
        public IxriTo.XmlTypes.PlaylistData PlaylistData { get; set; }
    }

    /// <summary>
    /// Add and delete requests carry a whole PlaylistData. Their responses return a PlaylistData
    /// set by the responder, because the constructors copy nothing from the request.
    /// </summary>
    [Serializable]
    public class PlaylistDelResponse : ResponseMessageBase
    {
        public PlaylistDelResponse(RequestMessageBase request) : base(request)
        {
        }
        public IxriTo.XmlTypes.PlaylistData PlaylistData { get; set; }
    }

    [Serializable]
    public class PlaylistAddResponse : ResponseMessageBase
    {
        public PlaylistAddResponse(RequestMessageBase request) : base(request)
        {
        }
        public IxriTo.XmlTypes.PlaylistData PlaylistData { get; set; }
    }
    // Fin Playlist

    [Serializable]
    public class RegionsInfoResponse : ResponseMessageBase
    {
        /// <summary>
        /// The cast only checks that the request is a RegionsInfoRequest; a request of any other
        /// type throws InvalidCastException.
        /// </summary>
        public RegionsInfoResponse(RequestMessageBase request) : base(request)
        {
            RegionsInfoRequest ri = (RegionsInfoRequest)request;
        }
        public IxriTo.XmlTypes.RegionsInfoData RegionsInfoData { get; set; }
    }

    [Serializable]
    public class RegionsInfoRequest : RequestMessageBase
    {
        public int LayoutNumber { get; set; }
    }

    //
    // Server
    //
    [Serializable]
    public class ServerUserRegisterRequest : RequestMessageBase
    {
        /// <summary>
        /// IsRegistration starts true for every new instance, so a sender must clear it explicitly
        /// to send false.
        /// </summary>
        public ServerUserRegisterRequest() : base()
        {
            this.IsRegistration = true;
        }

        public string UserName { get; set; }
        public string Organization { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string LangCode { get; set; }
        public bool IsRegistration { get; set; }
    }
    /// <summary>
    /// CommClient's periodic login fills IsPlayer (as false), Id, Password, MachineCode and
    /// Version. MachineCode2, LicenseKey, the DateTime fields and FtpSyncType keep their defaults
    /// there.
    /// </summary>
    [Serializable]
    public class ServerLoginRequest : RequestMessageBase
    {
        public bool IsPlayer { get; set; }
        public int Id { get; set; }
        public string Password { get; set; }
        public string MachineCode { get; set; }
        public string MachineCode2 { get; set; }

        public string Version { get; set; }
        public string LicenseKey { get; set; }
        public DateTime LastConfigurationChange { get; set; }
        public DateTime LastItemChangeDate { get; set; }
        public DateTime LastFtpSync { get; set; }
        public int FtpSyncType { get; set; }
    }
    /// <summary>
    /// CommClient handles this type specially: with HasError it stops the client, otherwise Status
    /// becomes Connected.
    /// </summary>
    [Serializable]
    public class ServerLoginResponse : ResponseMessageBase
    {
        public ServerLoginResponse(RequestMessageBase request) : base(request)
        {
        }

        public int Id { get; set; }
        public string Password { get; set; }
    }
    //
    // Player
    //
    [Serializable]
    public class ListOfPlayerStatusRequest : RequestMessageBase
    {
        public List<int> ids { get; set; }
    }
    [Serializable]
    public class ListOfPlayerStatusResponse : ResponseMessageBase
    {
        public ListOfPlayerStatusResponse(RequestMessageBase request) : base(request)
        {
        }
        public List<IxriTo.XmlTypes.PlayerStatus> players { get; set; }

    }
    [Serializable]
    public class CommandRequest : RequestMessageBase
    {
        public PlayerCommandType CommandType { get; set; }
    }
    [Serializable]
    public class CommandResponse : ResponseMessageBase
    {
        /// <summary>
        /// Echoes the CommandType from the CommandRequest, so the reply names the command it
        /// answers.
        /// </summary>
        public CommandResponse(RequestMessageBase request) : base(request)
        {
            this.CommandType = ((CommandRequest)request).CommandType;
        }

        public PlayerCommandType CommandType { get; set; }
        public string ResponceData { get; set; }
    }

    //
    // Users
    //
    [Serializable]
    public class UsersSetResponse : ResponseMessageBase
    {
        public UsersSetResponse(RequestMessageBase request) : base(request)
        {
        }
        public UsersData UsersData { get; set; }
    }

    [Serializable]
    public class UsersSetRequest : RequestMessageBase
    {
        public UsersData UsersData { get; set; }
    }

    [Serializable]
    public class UsersResponse : ResponseMessageBase
    {
        public UsersResponse(RequestMessageBase request) : base(request)
        {
        }

        public UsersData UsersData { get; set; }
    }

    [Serializable]
    public class UsersRequest : RequestMessageBase
    {
    }
    //
    // RegionData
    //
    [Serializable]
    public class RegionSetResponse : ResponseMessageBase
    {
        /// <summary>
        /// Returns both a RegionData and a CommonRegionData; the constructor copies nothing from
        /// the RegionSetRequest.
        /// </summary>
        public RegionSetResponse(RequestMessageBase request) : base(request)
        {
        }
        public RegionData RegionData { get; set; }
        public RegionData CommonRegionData { get; set; }
    }

    [Serializable]
    public class RegionSetRequest : RequestMessageBase
    {
        public RegionData RegionData { get; set; }
    }

    [Serializable]
    public class RegionResponse : ResponseMessageBase
    {
        public RegionResponse(RequestMessageBase request) : base(request)
        {
            // As in RegionsInfoResponse, the cast only enforces that the request is a
            // RegionRequest, and any other type throws InvalidCastException.
            RegionRequest rr = (RegionRequest)request;
        }

        public RegionData RegionData { get; set; }
        public RegionData CommonRegionData { get; set; }
        public RepositoryData RepositoryData { get; set; }
        public RegionPlaylistsSummary RegionPlaylistsSummary { get; set; }
    }
    [Serializable]
    public class RegionRequest : RequestMessageBase
    {
        public int Region { get; set; }
    }
    //
    [Serializable]
    public class StatusRequest : RequestMessageBase
    {
        public bool RegionsInfoData { get; set; }
    }
    //
    // File Send Response
    //
    [Serializable]
    public class FileSendResponse : ResponseMessageBase
    {
        /// <summary>
        /// The first acknowledgment of a FileSendRequest. CommClient treats it as part index 0 and
        /// answers it with part 1.
        /// </summary>
        public FileSendResponse(RequestMessageBase request) : base(request)
        {
        }

        public String FileNameOnPlayer { get; set; }
    }

    /// <summary>
    /// Base of every message CommClient queues or dispatches. Exception starts as a new, empty
    /// Exception rather than null, so HasError, not a null check, shows whether an error occurred.
    /// SendMessage sets CallbackID when a request is queued, and Tag is copied from each file
    /// acknowledgment into the next part request.
    /// </summary>
    [Serializable]
    public class MessageBase
    {
        public MessageBase()
        {
            Exception = new Exception();
        }
        public bool HasError { get; set; }
        public Exception Exception { get; set; }
        public Guid CallbackID { get; set; }
        public int Tag { get; set; }
    }
    [Serializable]
    public class FileDeleteRequest : RequestMessageBase
    {
        public string FullFilename { get; set; }
        public List<string> FullFilenameList { get; set; }
    }
    [Serializable]
    public class FileDeleteResponse : ResponseMessageBase
    {
        public FileDeleteResponse(RequestMessageBase request) : base(request)
        {
        }

        public bool Done { get; set; }
    }
}
