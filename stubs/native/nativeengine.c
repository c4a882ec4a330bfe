/*
 * Stand-in for the engine's native library "nativeengine" (not its source): the CRM popup view
 * that PopUpsComponent drives. ShowPopup loads the popup on the view's own thread, which answers a
 * moment later: a popup with an id and an access token shows (one "popup: show <id>" line on
 * standard output, then the shown callback); one asked for while another is on screen, or without
 * an id or a token, will not show. HidePopup closes the one on screen. Destruct closes the view:
 * an answer still on its way is dropped (the view itself is kept, so a late answer finds it).
 * No player taps a popup here: PopUpsComponent_Redirect_stub plays a tap on a link of the popup on
 * screen (redirection callback).
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef void (*redirection_cb)(int instance, const char *redirection);
typedef void (*animated_cb)(int instance, unsigned char animated);
typedef void (*will_not_show_cb)(int instance);

typedef struct popups {
    int instance;
    redirection_cb redirection;
    animated_cb shown;
    animated_cb closed;
    will_not_show_cb will_not_show;
    char language[16];
    int showing;
    int on_screen;
    int destroyed;
} popups;

static pthread_mutex_t views_lock = PTHREAD_MUTEX_INITIALIZER;

void *PopUpsComponent_Construct(int instance, redirection_cb redirection, animated_cb shown, animated_cb closed, will_not_show_cb will_not_show)
{
    popups *self = calloc(1, sizeof(popups));
    self->instance = instance;
    self->redirection = redirection;
    self->shown = shown;
    self->closed = closed;
    self->will_not_show = will_not_show;
    return self;
}

void PopUpsComponent_Destruct(popups *self)
{
    pthread_mutex_lock(&views_lock);
    self->destroyed = 1;
    pthread_mutex_unlock(&views_lock);
}

void PopUpsComponent_Init_private(popups *self, const char *language)
{
    snprintf(self->language, sizeof self->language, "%s", language ? language : "");
}

void PopUpsComponent_SetLanguage_private(popups *self, const char *language)
{
    PopUpsComponent_Init_private(self, language);
}

void PopUpsComponent_Update_private(popups *self)
{
}

struct show_request { popups *self; int show; char popup_id[256]; };

static void *load_popup(void *arg)
{
    struct show_request *request = arg;
    usleep(20000);
    pthread_mutex_lock(&views_lock);
    if (request->self->destroyed) {
        /* the view closed before its answer */
    } else if (request->show) {
        request->self->on_screen = 1;
        printf("popup: show %s (%s)\n", request->popup_id, request->self->language);
        fflush(stdout);
        request->self->shown(request->self->instance, 1);
    } else {
        request->self->will_not_show(request->self->instance);
    }
    pthread_mutex_unlock(&views_lock);
    free(request);
    return NULL;
}

void PopUpsComponent_ShowPopup_private(popups *self, const char *popup_id, const char *json, const char *access_token)
{
    pthread_t thread;
    struct show_request *request = calloc(1, sizeof *request);
    request->self = self;
    request->show = !self->showing && popup_id && *popup_id && access_token && *access_token;
    snprintf(request->popup_id, sizeof request->popup_id, "%s", popup_id ? popup_id : "");
    if (request->show)
        self->showing = 1;
    pthread_create(&thread, NULL, load_popup, request);
    pthread_detach(thread);
}

void PopUpsComponent_HidePopup(popups *self)
{
    int on_screen;
    pthread_mutex_lock(&views_lock);
    on_screen = self->on_screen;
    if (on_screen)
        self->showing = self->on_screen = 0;
    pthread_mutex_unlock(&views_lock);
    if (!on_screen)
        return;
    printf("popup: hide\n");
    fflush(stdout);
    self->closed(self->instance, 1);
}

void PopUpsComponent_Redirect_stub(popups *self, const char *redirection)
{
    if (self->showing)
        self->redirection(self->instance, redirection);
}
