/* Stands in for SQLite.Interop.dll, the native part of System.Data.SQLite 1.0.115.5 (NuGet
   Stub.System.Data.SQLite.Core.NetStandard), which is shipped for x64 only. Built by SQLite.Interop.targets
   with gcc against the system's libsqlite3; each export is an entry point (hashed SI... name) that the
   managed assembly declares. Plain sqlite3_* entries jump straight to libsqlite3; the *_interop ones
   are written here. */
#include <sqlite3.h>
#include <stdlib.h>
#include <string.h>
#include <stddef.h>

#if defined(__aarch64__)
#define FWD(entry, target) __asm__(".pushsection .text\n.globl " #entry "\n.type " #entry ", %function\n" #entry ":\n\tb " #target "\n.popsection\n");
#elif defined(__x86_64__)
#define FWD(entry, target) __asm__(".pushsection .text\n.globl " #entry "\n.type " #entry ", %function\n" #entry ":\n\tjmp " #target "@PLT\n.popsection\n");
#else
#error "SQLite.Interop: only aarch64 and x86-64 are supported"
#endif

FWD(SI79f6c64948ab63d2, sqlite3_aggregate_context)
FWD(SI12a7c0808f3f99f2, sqlite3_aggregate_count)
FWD(SI83d1cf4976f57337, sqlite3_backup_init)
FWD(SI9cb7692f61998485, sqlite3_backup_pagecount)
FWD(SIa2a6050a8dbd3b7a, sqlite3_backup_remaining)
FWD(SI8d676d5954c732bc, sqlite3_backup_step)
FWD(SId6deafdcc0c75049, sqlite3_bind_blob)
FWD(SI5b7374ef2d63d8eb, sqlite3_bind_double)
FWD(SIde347320a2d725fa, sqlite3_bind_int)
FWD(SI46481015c7f49c68, sqlite3_bind_int64)
FWD(SIa618e7f1e95b5c32, sqlite3_bind_null)
FWD(SI31a566678d8c54ab, sqlite3_bind_parameter_count)
FWD(SIb3f045f05d2d1b0e, sqlite3_bind_parameter_index)
FWD(SI2bc16556d60ccfcd, sqlite3_bind_text)
FWD(SI462a496f3247faf2, sqlite3_bind_text16)
FWD(SIc28b5d2d1f102994, sqlite3_blob_bytes)
FWD(SI00f2097672333949, sqlite3_blob_close)
FWD(SI327cfc7a6b1fd1fb, sqlite3_blob_open)
FWD(SIe25e8f29ef2a78eb, sqlite3_blob_read)
FWD(SI1ae480d1861ed022, sqlite3_blob_reopen)
FWD(SI674c3bc07fc17979, sqlite3_blob_write)
FWD(SI4ceb9ee614df7639, sqlite3_busy_handler)
FWD(SI8e33e5864c547f3f, sqlite3_busy_timeout)
FWD(SIf216ef3874529d42, sqlite3_changes)
FWD(SIa3401e98cbad673e, sqlite3_clear_bindings)
FWD(SIbc9b0b73a965892b, sqlite3_column_blob)
FWD(SId99ac2a61d035e11, sqlite3_column_bytes)
FWD(SI989b754accd7cddf, sqlite3_column_bytes16)
FWD(SIf8ee6276be88ce12, sqlite3_column_count)
FWD(SIa3f7b31190ce0815, sqlite3_column_double)
FWD(SIbff6307869d58daf, sqlite3_column_int)
FWD(SIf8364af380546f2d, sqlite3_column_int64)
FWD(SI4983499b64278231, sqlite3_column_type)
FWD(SIfd52d1389825aac4, sqlite3_commit_hook)
FWD(SIc3b0ae4f7a27b7a8, sqlite3_compileoption_get)
FWD(SIa26b8e5116b7d93b, sqlite3_compileoption_used)
FWD(SIa069da76968b7553, sqlite3_config)
FWD(SIf86df75514f4442f, sqlite3_create_collation)
FWD(SIf4199c70bfb81a15, sqlite3_db_config)
FWD(SI61a330d2e855b61b, sqlite3_db_filename)
FWD(SI7f41c842e0d89557, sqlite3_db_handle)
FWD(SI989b06a5a9b937fe, sqlite3_db_readonly)
FWD(SIe68a75d48671c8a5, sqlite3_db_release_memory)
FWD(SI066df4a47deb7b95, sqlite3_db_status)
FWD(SIfdb97bb7d9d0d622, sqlite3_declare_vtab)
FWD(SI87a11c29fe1dc17b, sqlite3_enable_load_extension)
FWD(SI768767362ea03a94, sqlite3_enable_shared_cache)
FWD(SI45d842f2d2322061, sqlite3_errcode)
FWD(SIdfd4d81e1791b463, sqlite3_errstr)
FWD(SIdba35b6dcb77d463, sqlite3_exec)
FWD(SI03ee1370ff2172fd, sqlite3_extended_errcode)
FWD(SI07646c0ac405baf1, sqlite3_extended_result_codes)
FWD(SIb6d52d8cb2f1045a, sqlite3_file_control)
FWD(SIfc350ae509dc2b53, sqlite3_free)
FWD(SI3d45b939740dff51, sqlite3_get_autocommit)
FWD(SI3723ba2973e3b57b, sqlite3_interrupt)
FWD(SI3f596ca698b243fc, sqlite3_last_insert_rowid)
FWD(SI32b0162a49ae8729, sqlite3_libversion)
FWD(SI00b5de0dbe05adc8, sqlite3_libversion_number)
FWD(SI0e7c9abcb195c68c, sqlite3_limit)
FWD(SIdc2e4e1ccfa9a043, sqlite3_load_extension)
FWD(SI950480ab972e108d, sqlite3_log)
FWD(SIf8a71e249d9c661f, sqlite3_malloc)
FWD(SI6e539204336d5b4b, sqlite3_malloc64)
FWD(SI919f742193b92a4b, sqlite3_memory_highwater)
FWD(SIc001296960f3e921, sqlite3_memory_used)
FWD(.method, sqlite3_mprintf)
FWD(SI1c7a7970970b9619, sqlite3_mprintf)
FWD(SI8a3a9f59ab5f24ee, sqlite3_msize)
FWD(SIae9562605f0b7c06, sqlite3_next_stmt)
FWD(SI70e4ec628dd7e188, sqlite3_overload_function)
FWD(SI0a8f1a0337a9feb7, sqlite3_progress_handler)
FWD(SI19b2677a019ab7ab, sqlite3_realloc)
FWD(SI4bf5a93645714882, sqlite3_realloc64)
FWD(SI6d14611bb8b2c8bc, sqlite3_release_memory)
FWD(SIfca3960780d005fa, sqlite3_result_blob)
FWD(SI24bb313f312e2857, sqlite3_result_double)
FWD(SIca6f27da046939cc, sqlite3_result_error)
FWD(SI36e67160052f7f69, sqlite3_result_error16)
FWD(SI633e1c91fb9a8aa1, sqlite3_result_error_code)
FWD(SI943321d364f02e5d, sqlite3_result_error_nomem)
FWD(SI69d8a1d378771295, sqlite3_result_error_toobig)
FWD(SIcd6b4ac0aeff7202, sqlite3_result_int)
FWD(SI1527d54f96ad891e, sqlite3_result_int64)
FWD(SI21d24eac30bb9014, sqlite3_result_null)
FWD(SI9196a02c851acbfb, sqlite3_result_text)
FWD(SIc38599462746964c, sqlite3_result_text16)
FWD(SI23e7cf9c8e559e93, sqlite3_result_value)
FWD(SI4987aea8bdedf163, sqlite3_result_zeroblob)
FWD(SIea4313bfab0cfe57, sqlite3_rollback_hook)
FWD(SI2c7820fd77bf7594, sqlite3_set_authorizer)
FWD(SIa62692883d0c456a, sqlite3_shutdown)
FWD(SI609efcf96ea8408a, sqlite3_sourceid)
FWD(SI9c6d7cd7b7d38055, sqlite3_step)
FWD(SIb4089165600bb7f5, sqlite3_stmt_readonly)
FWD(SI824276b89178ecbe, sqlite3_trace)
FWD(SI3f8b1cdb4dc92eff, sqlite3_trace_v2)
FWD(SI546abd8b90c0f48d, sqlite3_update_hook)
FWD(SI4abff63f9a080046, sqlite3_value_blob)
FWD(SIea8388f7613ed158, sqlite3_value_bytes)
FWD(SIe7632ce587b97772, sqlite3_value_bytes16)
FWD(SI863e1ae0679961f5, sqlite3_value_double)
FWD(SIf356c1132676af25, sqlite3_value_int)
FWD(SIe57aa77c8884d3f9, sqlite3_value_int64)
FWD(SIa0f9dd1158cbfb0c, sqlite3_value_type)
FWD(SI979d7afd84d6f0ca, sqlite3changegroup_add)
FWD(SI150953dc62f0a879, sqlite3changegroup_add_strm)
FWD(SI12409cae6ddf2f1e, sqlite3changegroup_delete)
FWD(SI5c7fb49466251e7d, sqlite3changegroup_new)
FWD(SIc26100c97b176329, sqlite3changegroup_output)
FWD(SI50a9b553ac0b2e2a, sqlite3changegroup_output_strm)
FWD(SIcc134e65c80c0c61, sqlite3changeset_apply)
FWD(SIf8b1716e85b0e192, sqlite3changeset_apply_strm)
FWD(SI9662fa92cee70cf1, sqlite3changeset_concat)
FWD(SIec91f505db92f298, sqlite3changeset_concat_strm)
FWD(SI568a7d0a1f4d0ff4, sqlite3changeset_conflict)
FWD(SIf71b64d343ddea8b, sqlite3changeset_finalize)
FWD(SI5b2b3e8bff031a75, sqlite3changeset_fk_conflicts)
FWD(SI6cfa851319f410c1, sqlite3changeset_invert)
FWD(SI3d527d6e902c8427, sqlite3changeset_invert_strm)
FWD(SI52058dea2268cd04, sqlite3changeset_new)
FWD(SI783104ea11038afc, sqlite3changeset_next)
FWD(SIf21356bf3fa1a8ef, sqlite3changeset_old)
FWD(SI588da80b6a264802, sqlite3changeset_op)
FWD(SI9517b76a4f0b657e, sqlite3changeset_pk)
FWD(SI1bc1bc471c8cd143, sqlite3changeset_start)
FWD(SI2b5f6f3d24eb7ba3, sqlite3changeset_start_strm)
FWD(SI8162bd921f89d839, sqlite3changeset_start_v2)
FWD(SI2409c7e1eb500ce9, sqlite3changeset_start_v2_strm)
FWD(SI72621cc08869a205, sqlite3session_attach)
FWD(SIe6405dfd7b63ead9, sqlite3session_changeset)
FWD(SI88974d2e6bd51eff, sqlite3session_changeset_strm)
FWD(SIf499bb5c421377e7, sqlite3session_create)
FWD(SI6901b186cfd089f2, sqlite3session_delete)
FWD(SIecd4a7ef4a5968a1, sqlite3session_diff)
FWD(SIef12447577961bdf, sqlite3session_enable)
FWD(SI3efc17e9bbe52434, sqlite3session_indirect)
FWD(SI75fe921d50a95fe0, sqlite3session_isempty)
FWD(SI7164645d0504ae24, sqlite3session_memory_used)
FWD(SIb4e97c410be9a2cf, sqlite3session_patchset)
FWD(SIdc6920f226dceb74, sqlite3session_patchset_strm)
FWD(SI94d8f51c6c1db577, sqlite3session_table_filter)

static const char *len8(const char *p, int *len)
{
    *len = p ? (int)strlen(p) : 0;
    return p;
}

static const void *len16(const void *p, int *len)
{
    const unsigned short *s = p;
    int n = 0;
    while (s && s[n]) n++;
    *len = n * 2;
    return p;
}

static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

/* charindex(needle, haystack), which the EF6 provider's SQL for string Contains, StartsWith and IndexOf
   calls; added on open when the connection asks for extension functions (extFuncs). The 1-based character
   position of the needle in the haystack, 0 when it is not there, NULL when either is NULL. */
static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    const char *needle = (const char *)sqlite3_value_text(argv[0]);
    const char *haystack = (const char *)sqlite3_value_text(argv[1]);
    const char *found, *c;
    int position = 1;
    if (!needle || !haystack)
        return;
    found = strstr(haystack, needle);
    for (c = haystack; found && c < found; c++)
        position += (*c & 0xC0) != 0x80;
    sqlite3_result_int(ctx, found ? position : 0);
}

/* sqlite3_open_interop */
int SIfcfad09d1b0a60ec(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    int rc = sqlite3_open_v2(filename, db, flags, vfs);
    if (rc == SQLITE_OK)
        rc = sqlite3_create_function(*db, "last_rows_affected", 0, SQLITE_UTF8, NULL, last_rows_affected, NULL, NULL);
    if (rc == SQLITE_OK && extFuncs)
        rc = sqlite3_create_function(*db, "charindex", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, NULL, charindex, NULL, NULL);
    return rc;
}

/* sqlite3_open16_interop: the file name comes as UTF-8; a new database is made UTF-16 */
int SId00f524badf4f5cf(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **db)
{
    int rc = SIfcfad09d1b0a60ec(filename, vfs, flags, extFuncs, db);
    if (rc == SQLITE_OK)
        sqlite3_exec(*db, "PRAGMA encoding = 'UTF-16';", NULL, NULL, NULL);
    return rc;
}

int SIa1d7e21a548b910c(sqlite3 *db) { return sqlite3_close_v2(db); }                 /* sqlite3_close_interop */
int SIdbbe1b52f304f379(sqlite3_stmt *s) { return sqlite3_finalize(s); }              /* sqlite3_finalize_interop */
int SI7a4943591207dd14(sqlite3_stmt *s) { return sqlite3_reset(s); }                 /* sqlite3_reset_interop */
int SI7cd7250399b1ea60(sqlite3_backup *b) { return sqlite3_backup_finish(b); }       /* sqlite3_backup_finish_interop */
int SIf8090240c1414098(sqlite3_blob *b) { return sqlite3_blob_close(b); }            /* sqlite3_blob_close_interop */
int SI6e6c544c028b2de9(sqlite3 *db) { return sqlite3_changes(db); }                  /* sqlite3_changes_interop */
int SI24f5c83eaddd65e8(void *p) { return (int)sqlite3_msize(p); }                    /* sqlite3_malloc_size_interop */

/* sqlite3_prepare_interop */
int SIdca7c218fe9393fb(sqlite3 *db, const char *sql, int nBytes, sqlite3_stmt **stmt, const char **remain, int *nRemain)
{
    int rc = sqlite3_prepare_v2(db, sql, nBytes, stmt, remain);
    *nRemain = *remain ? nBytes - (int)(*remain - sql) : 0;
    return rc;
}

const char *SI9bf461db9bf83c22(sqlite3 *db, int *len) { return len8(sqlite3_errmsg(db), len); }  /* sqlite3_errmsg_interop */
/* sqlite3_bind_parameter_name_interop, then sqlite3_column_name_, _decltype_, _database_name_, _table_name_,
   _origin_name_interop, each also as the UTF-16 ...16_interop */
const char *SIa9b758d3ae2e9aea(sqlite3_stmt *s, int i, int *len) { return len8(sqlite3_bind_parameter_name(s, i), len); }
const char *SI64119fb980b7e962(sqlite3_stmt *s, int i, int *len) { return len8(sqlite3_column_name(s, i), len); }
const void *SIc5d5610a73781fac(sqlite3_stmt *s, int i, int *len) { return len16(sqlite3_column_name16(s, i), len); }
const char *SI8dd2c969f2a6a31e(sqlite3_stmt *s, int i, int *len) { return len8(sqlite3_column_decltype(s, i), len); }
const void *SI9ea49276dcf9849f(sqlite3_stmt *s, int i, int *len) { return len16(sqlite3_column_decltype16(s, i), len); }
const char *SI7da3b9691a73b4a2(sqlite3_stmt *s, int i, int *len) { return len8(sqlite3_column_database_name(s, i), len); }
const void *SIeea5cda6d9846aa5(sqlite3_stmt *s, int i, int *len) { return len16(sqlite3_column_database_name16(s, i), len); }
const char *SI0fe7fecb92f1b44b(sqlite3_stmt *s, int i, int *len) { return len8(sqlite3_column_table_name(s, i), len); }
const void *SI72b05b1ad5f34d61(sqlite3_stmt *s, int i, int *len) { return len16(sqlite3_column_table_name16(s, i), len); }
const char *SIdeb28053ce71d5b4(sqlite3_stmt *s, int i, int *len) { return len8(sqlite3_column_origin_name(s, i), len); }
const void *SI57335d3e329eea8d(sqlite3_stmt *s, int i, int *len) { return len16(sqlite3_column_origin_name16(s, i), len); }

/* sqlite3_column_text_interop, _text16_, sqlite3_value_text_interop, _text16_: length as the value's byte count */
const unsigned char *SIe2cb515ade8c0235(sqlite3_stmt *s, int i, int *len)
{
    const unsigned char *p = sqlite3_column_text(s, i);
    *len = sqlite3_column_bytes(s, i);
    return p;
}

const void *SIb84ee16d149e7562(sqlite3_stmt *s, int i, int *len)
{
    const void *p = sqlite3_column_text16(s, i);
    *len = sqlite3_column_bytes16(s, i);
    return p;
}

const unsigned char *SI013768ea228eaf06(sqlite3_value *v, int *len)
{
    const unsigned char *p = sqlite3_value_text(v);
    *len = sqlite3_value_bytes(v);
    return p;
}

const void *SIa8e1a742a358dc07(sqlite3_value *v, int *len)
{
    const void *p = sqlite3_value_text16(v);
    *len = sqlite3_value_bytes16(v);
    return p;
}

/* sqlite3_table_column_metadata_interop */
int SIc8c63d94dd03040b(sqlite3 *db, const char *dbName, const char *tblName, const char *colName, const char **dataType,
    const char **collSeq, int *notNull, int *primaryKey, int *autoInc, int *dtLen, int *csLen)
{
    int rc = sqlite3_table_column_metadata(db, dbName, tblName, colName, dataType, collSeq, notNull, primaryKey, autoInc);
    if (rc == SQLITE_OK)
    {
        len8(*dataType, dtLen);
        len8(*collSeq, csLen);
    }
    return rc;
}

/* sqlite3_create_function_interop */
int SIb391996b7b633820(sqlite3 *db, const char *name, int nArgs, int nType, void *pvUser, void (*func)(sqlite3_context *, int, sqlite3_value **),
    void (*fstep)(sqlite3_context *, int, sqlite3_value **), void (*ffinal)(sqlite3_context *), int needCollSeq)
{
    return sqlite3_create_function(db, name, nArgs, nType, pvUser, func, fstep, ffinal);
}

/* sqlite3_context_collseq_interop, sqlite3_context_collcompare_interop: the public API has no collation of a
   function call, so functions get the default one, BINARY (collation type 1, UTF-8) */
const char *SI2b074e8cf29cb472(sqlite3_context *ctx, int *type, int *enc, int *len)
{
    *type = 1;
    *enc = SQLITE_UTF8;
    return len8("BINARY", len);
}

int SIc0bb4eab77f5a999(sqlite3_context *ctx, const void *p1, int p1len, const void *p2, int p2len)
{
    int c = memcmp(p1, p2, p1len < p2len ? p1len : p2len);
    return c ? c : p1len - p2len;
}

/* sqlite3_create_disposable_module: the managed module lacks xShadowName, so it is copied into a zeroed one */
sqlite3_module *SI252aeb4a9d3dc2ff(sqlite3 *db, const char *name, const sqlite3_module *module, void *pClientData, void (*xDestroy)(void *))
{
    sqlite3_module *copy = sqlite3_malloc(sizeof(sqlite3_module));
    if (!copy)
        return NULL;
    memset(copy, 0, sizeof(sqlite3_module));
    memcpy(copy, module, offsetof(sqlite3_module, xShadowName));
    if (sqlite3_create_module_v2(db, name, copy, pClientData, xDestroy) != SQLITE_OK)
    {
        sqlite3_free(copy);
        return NULL;
    }
    return copy;
}

void SIb739af05c351a5b0(sqlite3_module *module) { sqlite3_free(module); }            /* sqlite3_dispose_module */

/* sqlite3_table_cursor_interop, sqlite3_cursor_rowid_interop, sqlite3_index_column_info_interop reach into
   the engine's internals, which the system library does not expose */
int SI349980d776ee39ac(sqlite3_stmt *s, int db, int tableRootPage) { return -1; }
int SI050169b0f137dcac(sqlite3_stmt *s, int cursor, sqlite3_int64 *rowid) { return SQLITE_ERROR; }
int SI77ffe3fede90bfbb(sqlite3 *db, const char *catalog, const char *index, const char *column, int *sortOrder, int *onError,
    const char **collation, int *colllen) { return SQLITE_ERROR; }

/* sqlite3_key, sqlite3_rekey: the system library has no encryption */
int SIcbf931747ce28d75(sqlite3 *db, const void *key, int keylen) { return SQLITE_ERROR; }
int SI36ddf861177da59c(sqlite3 *db, const void *key, int keylen) { return SQLITE_ERROR; }

/* interop_libversion, interop_sourceid, interop_compileoption_used, interop_compileoption_get */
const char *SI075258fe7332f5c9(void) { return "1.0.115.5"; }
const char *SIab3ed5feb3c43f0c(void) { return sqlite3_sourceid(); }
int SIada7f27769d7f95b(const char *name) { return 0; }
const char *SIc2d8715ee8c9e908(int n) { return NULL; }
