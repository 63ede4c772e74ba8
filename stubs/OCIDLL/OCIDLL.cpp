// Stand-in for the OIS's native DICOM library (OCIDLL), written from its callers in
// TORVORO.OIS (src/OCIDLL.cs, src/OISServer.cs, src/OISManager.cs). Instead of talking
// DICOM over the network it works over a folder standing in for the OIS: the folder
// named by the environment variable OIS_STORE, else ./ois (relative to the current
// directory). Downloads are copied into receive/ beside this library, named by their
// SOP Instance UID with no extension. See stubs/README.md.

#include "dcmtk/config/osconfig.h"
#include "dcmtk/dcmdata/dctk.h"
#include "dcmtk/dcmimgle/dcmimage.h"
#include "dcmtk/dcmimage/diregist.h"   // registers color image support (DiRegister)
#include "dcmtk/oflog/oflog.h"

#include <dlfcn.h>
#include <dirent.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <strings.h>
#include <algorithm>
#include <cstdlib>
#include <fstream>
#include <string>
#include <vector>

#define OCI_EXPORT extern "C" __attribute__((visibility("default")))

namespace {

// MoveResultStatus in src/OCIDLL.cs
const int kSuccess = 0;
const int kFailed = 3;

const char *kRtBeamsTreatmentRecord = "1.2.840.10008.5.1.4.1.1.481.4";
const char *kRtPlan = "1.2.840.10008.5.1.4.1.1.481.5";
const char *kRtTreatmentSummaryRecord = "1.2.840.10008.5.1.4.1.1.481.7";
const char *kRtIonPlan = "1.2.840.10008.5.1.4.1.1.481.8";

std::string slashes(const char *s)
{
    std::string r = s ? s : "";
    std::replace(r.begin(), r.end(), '\\', '/');
    return r;
}

bool isDir(const std::string &p)
{
    struct stat st;
    return !p.empty() && stat(p.c_str(), &st) == 0 && S_ISDIR(st.st_mode);
}

bool isFile(const std::string &p)
{
    struct stat st;
    return !p.empty() && stat(p.c_str(), &st) == 0 && S_ISREG(st.st_mode);
}

std::string storeDir()
{
    const char *env = getenv("OIS_STORE");
    return (env && *env) ? slashes(env) : std::string("./ois");
}

// receive/ in the folder holding this loaded library.
std::string receiveDir()
{
    Dl_info info;
    std::string dir = ".";
    if (dladdr(reinterpret_cast<void *>(&receiveDir), &info) && info.dli_fname)
    {
        std::string lib = info.dli_fname;
        std::string::size_type slash = lib.rfind('/');
        if (slash != std::string::npos)
            dir = slash == 0 ? "/" : lib.substr(0, slash);
    }
    std::string recv = dir + "/receive";
    if (!isDir(recv))
        mkdir(recv.c_str(), 0777);
    return recv;
}

bool copyFile(const std::string &from, const std::string &to)
{
    std::ifstream in(from.c_str(), std::ios::binary);
    if (!in)
        return false;
    std::ofstream out(to.c_str(), std::ios::binary | std::ios::trunc);
    if (!out)
        return false;
    out << in.rdbuf();
    return static_cast<bool>(out.flush());
}

void quietLogs()
{
    static bool done = false;
    if (!done)
    {
        OFLog::configure(OFLogger::FATAL_LOG_LEVEL);
        done = true;
    }
}

std::string getString(DcmItem *item, const DcmTagKey &key)
{
    OFString v;
    if (item && item->findAndGetOFString(key, v).good())
        return v.c_str();
    return "";
}

// Does the ReferencedRTPlanSequence name planUid?
bool refersToPlan(DcmDataset *ds, const std::string &planUid)
{
    DcmItem *item = NULL;
    for (long i = 0; ds->findAndGetSequenceItem(DCM_ReferencedRTPlanSequence, item, i).good(); ++i)
        if (getString(item, DCM_ReferencedSOPInstanceUID) == planUid)
            return true;
    return false;
}

// Does any TreatmentSessionBeamSequence item carry CurrentFractionNumber == fraction?
bool hasFraction(DcmDataset *ds, int fraction)
{
    DcmItem *item = NULL;
    for (long i = 0; ds->findAndGetSequenceItem(DCM_TreatmentSessionBeamSequence, item, i).good(); ++i)
    {
        Sint32 n = 0;
        if (item->findAndGetSint32(DCM_CurrentFractionNumber, n).good() && n == fraction)
            return true;
    }
    return false;
}

typedef bool (*Matcher)(DcmDataset *ds, const std::string &sopClass, const std::string &sopInstance,
                        const std::string &uid, int fraction);

bool matchPlan(DcmDataset *, const std::string &cls, const std::string &inst, const std::string &uid, int)
{
    return inst == uid && (cls == kRtPlan || cls == kRtIonPlan);
}

bool matchSummary(DcmDataset *ds, const std::string &cls, const std::string &, const std::string &uid, int)
{
    return cls == kRtTreatmentSummaryRecord && refersToPlan(ds, uid);
}

bool matchInstance(DcmDataset *, const std::string &, const std::string &inst, const std::string &uid, int)
{
    return inst == uid;
}

bool matchBeamsRecord(DcmDataset *ds, const std::string &cls, const std::string &, const std::string &uid, int fraction)
{
    return cls == kRtBeamsTreatmentRecord && refersToPlan(ds, uid) && hasFraction(ds, fraction);
}

// Copies every DICOM file of the store that matches into receive/<SOPInstanceUID>.
// Like a C-MOVE, no match is still Success; a missing store is Failed.
int download(Matcher match, const std::string &uid, int fraction)
{
    quietLogs();
    std::string store = storeDir();
    DIR *dir = opendir(store.c_str());
    if (!dir)
        return kFailed;
    std::vector<std::string> names;
    while (struct dirent *e = readdir(dir))
        names.push_back(e->d_name);
    closedir(dir);
    std::sort(names.begin(), names.end());

    std::string recv = receiveDir();
    int result = kSuccess;
    for (size_t i = 0; i < names.size(); ++i)
    {
        std::string path = store + "/" + names[i];
        if (!isFile(path))
            continue;
        DcmFileFormat ff;
        if (ff.loadFile(path.c_str()).bad())
            continue;
        DcmDataset *ds = ff.getDataset();
        std::string inst = getString(ds, DCM_SOPInstanceUID);
        if (inst.empty() || !match(ds, getString(ds, DCM_SOPClassUID), inst, uid, fraction))
            continue;
        if (!copyFile(path, recv + "/" + inst))
            result = kFailed;
    }
    return result;
}

} // namespace

OCI_EXPORT void InitSCPThread(const char *, int, const char *)
{
}

OCI_EXPORT void DestroyOCIDLL()
{
}

OCI_EXPORT int IsUnobstructedToSCP(const char *, const char *, int, const char *)
{
    return isDir(storeDir()) ? 1 : 0;
}

OCI_EXPORT int DcmtkDownload(const char *, const char *, int, const char *,
                             const char *sopInstanceUid, const char *fileType)
{
    std::string uid = sopInstanceUid ? sopInstanceUid : "";
    const char *type = fileType ? fileType : "";
    Matcher m = NULL;
    if (strcasecmp(type, "PLAN") == 0)
        m = matchPlan;
    else if (strcasecmp(type, "TREATMENTSUMMARYRECORD") == 0)
        m = matchSummary;
    else if (strcasecmp(type, "RTRECORD") == 0 || strcasecmp(type, "PATIENTPHOTO") == 0)
        m = matchInstance;
    else
        return kFailed;
    return download(m, uid, 0);
}

OCI_EXPORT int DcmtkDownloadRtRecord(const char *, const char *, int, const char *,
                                     const char *refPlanUid, int curFractionNumber)
{
    return download(matchBeamsRecord, refPlanUid ? refPlanUid : "", curFractionNumber);
}

OCI_EXPORT int DcmtkUpload(const char *filePath, const char *, const char *, int, const char *)
{
    std::string store = storeDir();
    std::string file = slashes(filePath);
    if (!isDir(store) || !isFile(file))
        return kFailed;
    std::string::size_type slash = file.rfind('/');
    std::string name = slash == std::string::npos ? file : file.substr(slash + 1);
    return copyFile(file, store + "/" + name) ? kSuccess : kFailed;
}

OCI_EXPORT int Dcm2Bmp(const char *srcPath, const char *savePath)
{
    quietLogs();
    std::string src = slashes(srcPath);
    std::string dst = slashes(savePath);
    DicomImage image(src.c_str());
    if (image.getStatus() != EIS_Normal)
        return 0;
    if (image.isMonochrome())
        image.setMinMaxWindow();
    return image.writeBMP(dst.c_str()) ? 1 : 0;
}
