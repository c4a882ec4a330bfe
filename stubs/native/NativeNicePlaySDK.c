/*
 * Stand-in for the NicePlay SDK's native library "NativeNicePlaySDK" (not its source), with the
 * entry points that the SDK's wrappers call. The SDK is there (IsAvailable answers true).
 * - Sign-in: Login answers after a short while on another thread, as the SDK does over the
 *   network: with the game uid of this machine's account and a new token, or an error while the
 *   app is not set (Set with an empty app id, key or Apple id). RefreshToken gives a new token to
 *   a logged-in account, and an error otherwise.
 * - Store: initialize, then initializeWith gives a product handle for each content id asked for.
 *   No payment is taken here: buyProduct of a known product answers the transaction Failed (not
 *   paid), and of an unknown handle an error.
 * - Migration answers with the account's game uid and token. Analytics events, CPI, support menu
 *   and rating prompt are only noted (their dialogs answer "closed" and not rated).
 * Every call is noted; NativeNicePlaySDK_LastCall_stub gives the last one.
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*login_ok_cb)(int64_t iid, const char *json);
typedef void (*login_error_cb)(int64_t iid, int32_t code, const char *description);
typedef void (*products_cb)(int64_t iid, const char *products);
typedef void (*products_error_cb)(int64_t iid, int64_t code, const char *description);
typedef void (*buy_cb)(int64_t iid, int64_t req_id, int32_t state, const char *trade_id, const char *order_info);
typedef void (*buy_error_cb)(int64_t iid, int64_t req_id, int64_t code, const char *description);
typedef void (*migrate_cb)(const char *json);
typedef void (*dialog_cb)(int64_t iid, const char *result);

enum { TRANSACTION_FAILED = 4 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char last_call[1024];

static struct auth_model {
    char app_id[128], api_key[128], apple_id[128];
    login_ok_cb login_ok, refresh_ok;
    login_error_cb login_error, refresh_error;
    int logged_in;
    long uid;
    int token_serial;
} auth;

static struct notification { int is_init; } notification;

static struct iap {
    int initialized;
    char server_id[128];
    void *store;
    char products[64][128];
    int product_count;
} iap;

static migrate_cb on_migrate;

static void note(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    pthread_mutex_lock(&lock);
    vsnprintf(last_call, sizeof last_call, format, args);
    pthread_mutex_unlock(&lock);
    va_end(args);
}

static void copy(char *to, size_t size, const char *from)
{
    snprintf(to, size, "%s", from ? from : "");
}

const char *NativeNicePlaySDK_LastCall_stub(void)
{
    return last_call;
}

unsigned char NativeNicePlayContext_GetIsAvailable(void) { return 1; }
void PluginBootstrap_Boot(void) { note("boot"); }

/* Sign-in */

void *NativeAuthModel_GetInstancePtr(void *self) { return &auth; }
void NativeAuthModel_SetLoginSuccessCallback(void *self, login_ok_cb cb) { auth.login_ok = cb; }
void NativeAuthModel_SetLoginErrorCallback(void *self, login_error_cb cb) { auth.login_error = cb; }
void NativeAuthModel_SetRefreshTokenSuccessCallback(void *self, login_ok_cb cb) { auth.refresh_ok = cb; }
void NativeAuthModel_SetRefreshTokenErrorCallback(void *self, login_error_cb cb) { auth.refresh_error = cb; }

void NativeAuthModel_Set(void *self, const char *app_id, const char *api_key, const char *apple_id)
{
    note("set %s %s", app_id ? app_id : "", apple_id ? apple_id : "");
    pthread_mutex_lock(&lock);
    copy(auth.app_id, sizeof auth.app_id, app_id);
    copy(auth.api_key, sizeof auth.api_key, api_key);
    copy(auth.apple_id, sizeof auth.apple_id, apple_id);
    pthread_mutex_unlock(&lock);
}

/* The account's uid and token as the SDK's JSON; takes the lock. */
static void account_json(char *json, size_t size)
{
    if (!auth.uid)
        auth.uid = 900001;
    snprintf(json, size, "{\"Status\":1,\"NPGameUID\":\"%ld\",\"Token\":\"np-%ld-%d\"}", auth.uid, auth.uid, auth.token_serial);
}

struct login_request { int64_t iid; int refresh; };

static void *answer_login(void *arg)
{
    struct login_request request = *(struct login_request *)arg;
    char json[256];
    int code = 0;
    const char *error = NULL;
    free(arg);
    usleep(50000);
    pthread_mutex_lock(&lock);
    if (!*auth.app_id || !*auth.api_key || !*auth.apple_id) {
        code = 1001;
        error = "The app is not set up.";
    } else if (request.refresh && !auth.logged_in) {
        code = 1002;
        error = "Not logged in.";
    } else {
        auth.logged_in = 1;
        auth.token_serial++;
        account_json(json, sizeof json);
    }
    pthread_mutex_unlock(&lock);
    if (error)
        (request.refresh ? auth.refresh_error : auth.login_error)(request.iid, code, error);
    else
        (request.refresh ? auth.refresh_ok : auth.login_ok)(request.iid, json);
    return NULL;
}

static void start_login(int64_t iid, int refresh)
{
    pthread_t thread;
    struct login_request *request = malloc(sizeof *request);
    request->iid = iid;
    request->refresh = refresh;
    pthread_create(&thread, NULL, answer_login, request);
    pthread_detach(thread);
}

void NativeAuthModel_Login(void *self, int64_t iid) { note("login"); start_login(iid, 0); }
void NativeAuthModel_RefreshToken(void *self, int64_t iid) { note("refreshToken"); start_login(iid, 1); }

/* Store */

void NativeIAP_initialize(int64_t iid, const char *server_id, const char *json_params, void *store)
{
    note("iap initialize %s %s", server_id ? server_id : "", json_params ? json_params : "");
    iap.initialized = 1;
    copy(iap.server_id, sizeof iap.server_id, server_id);
    iap.store = store;
}

void NativeIAP_initializeWith(int64_t iid, const char *uid, const char *product_ids, products_cb done, products_error_cb failed)
{
    char json[4096] = "{";
    const char *p = product_ids ? product_ids : "";
    note("iap initializeWith %s %s", uid ? uid : "", p);
    if (!iap.initialized) {
        failed(iid, 2001, "The store is not initialized.");
        return;
    }
    /* product_ids is a JSON array of strings: each quoted string is a content id. */
    while ((p = strchr(p, '"')) != NULL) {
        const char *end = strchr(p + 1, '"');
        char id[128];
        int i;
        if (!end)
            break;
        snprintf(id, sizeof id, "%.*s", (int)(end - p - 1), p + 1);
        for (i = 0; i < iap.product_count && strcmp(iap.products[i], id); i++)
            ;
        if (i == iap.product_count && i < 64)
            copy(iap.products[iap.product_count++], sizeof iap.products[0], id);
        if (i < 64)
            snprintf(json + strlen(json), sizeof json - strlen(json), "%s\"%s\":%lld", json[1] ? "," : "", id, (long long)(intptr_t)iap.products[i]);
        p = end + 1;
    }
    strncat(json, "}", sizeof json - strlen(json) - 1);
    done(iid, json);
}

void NativeIAP_buyProduct(int64_t iid, int64_t req_id, void *product, const char *server_id, const char *parameters, buy_cb done, buy_error_cb failed)
{
    char trade_id[64];
    int i;
    for (i = 0; i < iap.product_count && product != (void *)iap.products[i]; i++)
        ;
    note("iap buyProduct %s %s %s", i < iap.product_count ? iap.products[i] : "?", server_id ? server_id : "", parameters ? parameters : "");
    if (i == iap.product_count) {
        failed(iid, req_id, 2002, "Unknown product.");
        return;
    }
    snprintf(trade_id, sizeof trade_id, "trade-%lld", (long long)req_id);
    done(iid, req_id, TRANSACTION_FAILED, trade_id, "{}");
}

/* Migration */

void NativeMigrate_SetMigrateCallback_private(migrate_cb cb) { on_migrate = cb; }

void NativeMigrate_migrate(const char *uid, int level)
{
    char json[256];
    note("migrate %s %d", uid ? uid : "", level);
    pthread_mutex_lock(&lock);
    account_json(json, sizeof json);
    pthread_mutex_unlock(&lock);
    if (on_migrate)
        on_migrate(json);
}

/* Analytics */

void NativeEvent_eventWith(const char *name) { note("event %s", name); }
void NativeEvent_eventWith0(const char *name, void *parameters) { note("event %s", name); }
void NativeEvent_eventWith1(const char *name, double value, void *parameters) { note("event %s %g", name, value); }
void NativeEvent_eventGameStart(const char *server_id) { note("eventGameStart %s", server_id ? server_id : ""); }
void NativeEvent_eventGameLogin(void) { note("eventGameLogin"); }
void NativeEvent_eventGamePause(void) { note("eventGamePause"); }
void NativeEvent_eventGameResume(void) { note("eventGameResume"); }
void NativeEvent_eventMission(int type, int status, const char *mission_id) { note("eventMission %d %d %s", type, status, mission_id ? mission_id : ""); }
void NativeEvent_eventLevelUp(int amount) { note("eventLevelUp %d", amount); }
void NativeEvent_eventExpUp(int amount) { note("eventExpUp %d", amount); }
void NativeEvent_eventGetStoreCoin(const char *currency, double amount, int channel, int total) { note("eventGetStoreCoin %s %g %d %d", currency ? currency : "", amount, channel, total); }
void NativeCPI_update(void) { note("cpi update"); }

/* Notifications */

void *NativeNotification_GetInstancePtr(void *self) { return &notification; }
unsigned char NativeNotification_GetIsInit(void *self) { return ((struct notification *)self)->is_init; }
void NativeNotification_Init(void *self) { ((struct notification *)self)->is_init = 1; }

/* Support and rating */

void NativeRatings_showSupportMenu0(int64_t iid, const char *uid, const char *server_id, const char *role, unsigned char direct_render, dialog_cb done)
{
    note("showSupportMenu %s %s %s %d", uid ? uid : "", server_id ? server_id : "", role ? role : "", direct_render);
    done(iid, "closed");
}

void NativeRatings_showRatingPrompt(int64_t iid, const char *server_id, const char *role, unsigned char landscape, dialog_cb done)
{
    note("showRatingPrompt %s %s %d", server_id ? server_id : "", role ? role : "", landscape);
    done(iid, "{\"rated\":false}");
}
